/*
 * Lets a coroutine yield until an asynchronous operation finishes: MoveNext keeps returning true
 * until Callback runs or the assigned result reports synchronous completion.
 */
using System.Collections;

namespace Fentalia
{
    public class WaitForAsyncCalback : IEnumerator
    {
        private System.IAsyncResult _asyncResult;
        private bool _isProcessing = true;

        public WaitForAsyncCalback()
        {
            _isProcessing = true;
        }

        public System.IAsyncResult Result
        {
            get
            {
                return _asyncResult;
            }
            // Reads CompletedSynchronously on the value, so assigning null throws; a synchronous
            // completion would never invoke Callback.
            set
            {
                _asyncResult = value;
                if (_asyncResult.CompletedSynchronously)
                {
                    _isProcessing = false;
                }
            }
        }

        public void Callback(System.IAsyncResult asyncResult)
        {
            _asyncResult = asyncResult;
            _isProcessing = false;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return _isProcessing;
        }

        /// <summary>
        /// Restores the waiting state so the instance can be reused for another call.
        /// </summary>
        public void Reset()
        {
            _asyncResult = null;
            _isProcessing = true;
        }
    }
}
