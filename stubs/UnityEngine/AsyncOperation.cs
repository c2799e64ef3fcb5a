// Stand-in for Unity's AsyncOperation and ResourceRequest (done at the start of the next frame).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int _doneFrame;
        private bool _isDone;
        private readonly Action _work;

        internal AsyncOperation(Action work = null)
        {
            _work = work;
            _doneFrame = EngineLoop.NextFrame;
            EngineLoop.AddOperation(this);
        }

        /// <summary>
        /// Unlike Unity's, this stub has no progress value or completed event; only isDone reports
        /// the end.
        /// </summary>
        public bool isDone => _isDone;

        internal void Complete()
        {
            try { _work?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            _isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal ResourceRequest(Object asset) { _asset = asset; }

        public Object asset => _asset;
    }
}
