/*
 * Async operation spanning several requests. It succeeds only when every added request has
 * succeeded and Complete has been called.
 */
namespace MelriLor.FenbeLio
{
    using System.Collections.Generic;

    public class MultiPartAsyncFenbeLioOperation<T> : AsyncFenbeLioOperation<T>
    {
        private List<Request> m_requests = new List<Request>();

        /// <summary>
        /// The base receives no request; the Request override below reports the first added one
        /// instead.
        /// </summary>
        public MultiPartAsyncFenbeLioOperation(Request firstRequest) : base(null)
        {
            m_requests.Add(firstRequest);
        }

        public override Request Request
        {
            get
            {
                if (m_requests.Count > 0)
                {
                    return m_requests[0];
                }

                return null;
            }
        }

        public override bool IsSuccessful
        {
            get
            {
                // For example, with three requests where the second failed, this returns false
                // even after Complete.
                for (int i = 0; i < m_requests.Count; ++i)
                {
                    if (!m_requests[i].IsSuccessful)
                    {
                        return false;
                    }
                }

                //base.IsComplete is not completed until Complete() is called
                return IsComplete;
            }
        }

        public void AddRequest(Request r)
        {
            m_requests.Add(r);
        }
    }
}
