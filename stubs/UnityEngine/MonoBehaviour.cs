// Stand-in for Unity's MonoBehaviour (plain: messages by reflection, coroutines on the simulated clock).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null) throw new System.NullReferenceException("routine is null");
            if (_destroyed || _gameObject is null || !_gameObject.Running)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        /// <summary>
        /// Unity also offers StopAllCoroutines, Invoke and coroutines started by method name; this
        /// stub has none of them.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);

    }
}
