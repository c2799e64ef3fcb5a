using UnityEngine.Events;

namespace CallbackType
{
    /// <summary>
    /// A UnityEvent with an int argument, so it can be wired in the Inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventI : UnityEvent<int>
    {
    }
}
