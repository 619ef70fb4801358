using System;
using WAIT_MS_US;

namespace Testovani
{
    public static class ThreadExecutor
    {
        /// <summary>
        /// Runs operation on a worker thread and keeps the UI responsive while waiting. Any
        /// exception from the operation is thrown again on the calling thread.
        /// </summary>
        public static T Execute<T>(Func<T> operation)
        {
            T result = default(T);
            Exception threadException = null;
            System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);

            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    result = operation();
                }
                catch (Exception x)
                {
                    threadException = x;
                }
                finally
                {
                    mre.Set();      // unblocks the WaitOne() call below
                }
            });

            thread.Start();

            // The call to Application.DoEvents() ensures the main UI thread continues pumping messages to the
            // window. If this were not here, any forms owned by the main UI thread form would not be painted
            while (!mre.WaitOne(50))
            {
                System.Windows.Forms.Application.DoEvents();  // keeps the application running, otherwise windows won't redraw.
            }

            // Even with the DoEvents() call, the mre.WaitOne() will still block this thread (not the background thread).
            // Writing results to thread local class variables should be safe as long as the WaitOne() call returns false.

            if (threadException != null)       // we want to re-throw the exception on the caller thread so it ends up in proper exception handling.
                throw threadException;

            return result;
        }
    }  // end class
}
