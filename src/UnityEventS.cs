using UnityEngine.Events;

namespace CallbackType
{
    /// <summary>
    /// A UnityEvent with a string argument, so it can be wired in the Inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventS : UnityEvent<string>
    {
    }
}
