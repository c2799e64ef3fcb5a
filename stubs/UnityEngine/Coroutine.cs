// Stand-in for Unity's Coroutine (a running IEnumerator on a MonoBehaviour, driven by EngineLoop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;        // a Coroutine or AsyncOperation waited for
        internal int _frame;          // earliest frame to resume in
        internal double _until;       // WaitForSeconds end
        internal bool _endOfFrame;    // resumes at the end of the frame
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }
    }
}
