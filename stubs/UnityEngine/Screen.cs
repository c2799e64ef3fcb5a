// Stand-in for Unity's Screen (a fixed 768x1024 screen).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 768;
        public static int height => 1024;
    }
}
