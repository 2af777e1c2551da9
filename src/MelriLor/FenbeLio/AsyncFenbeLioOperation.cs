namespace MelriLor.FenbeLio
{
    using System.Collections;

    /// <summary>
    /// This class wraps a fenbelio request for easy use.
    /// 
    /// If you want to wait on a process, you should:
    /// 
    /// -- StartCoroutine(operation.Wait);
    /// </summary>
    public class AsyncFenbeLioOperation<T>
    {
        private Request m_fenbeLioRequest;

        /// <summary>
        /// The request may be null; IsSuccessful then depends only on completion.
        /// </summary>
        public AsyncFenbeLioOperation(Request baseRequest)
        {
            m_fenbeLioRequest = baseRequest;
            Data = default(T);
            IsComplete = false;
        }

        public bool IsComplete { get; private set; }

        public virtual bool IsSuccessful
        {
            // False until Complete is called, even if the request already succeeded.
            get { return (Request == null || Request.IsSuccessful) && IsComplete; }
        }

        public virtual Request Request
        {
            get { return m_fenbeLioRequest; }
        }

        public T Data { get; private set; }

        /// <summary>
        /// Must be called exactly for Wait to end; nothing else sets IsComplete.
        /// </summary>
        public void Complete(T data)
        {
            Data = data;
            IsComplete = true;
        }

        /// <summary>
        /// Use this to wait for the request to complete in a coroutine
        /// </summary>
        public IEnumerator Wait()
        {
            // Yields once per frame until Complete runs, so an operation never completed stalls
            // the coroutine forever.
            while (!IsComplete)
            {
                yield return 0;
            }
        }
    }
}
