/*
 * Runs stream-parsing tasks on worker threads and raises their events on the context that started
 * each task. BeginParsingTask registers an AsyncOperation under the task id in a lock-guarded
 * table, then invokes the abstract ParseStream asynchronously. The worker reads its id, stream and
 * parameters back from the operation, reports packets through PostPacket and finishes with
 * PostCompletion. EndParsingTask removes the entry, and ParsingTaskCanceled then reports that task
 * as canceled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.IO;

namespace Alchemy.Hardware
{
    public abstract class StreamParser
    {
        /// <summary>
        /// The callbacks are built once so that every Post and PostOperationCompleted call reuses
        /// the same delegates, which unwrap the state and raise the public events on the
        /// operation's context.
        /// </summary>
        public StreamParser()
        {
            onConnectionCompleted = new SendOrPostCallback(ReportConnectionCompleted);
            onPacketReceived = new SendOrPostCallback(ReportPacketReceived);
        }

        public event ConnectionCompletedEventHandler ConnectionCompleted;

        /// <summary>
        /// Runs on the context captured when the operation was created; if the state is not a
        /// ConnectionCompletedEventArgs, handlers receive null.
        /// </summary>
        private void ReportConnectionCompleted(object operationState)
        {
            ConnectionCompletedEventArgs e = operationState as ConnectionCompletedEventArgs;
            this.OnConnectionCompleted(e);
        }

        private void OnConnectionCompleted(ConnectionCompletedEventArgs e)
        {
            // With no handlers attached the notification is dropped.
            if (ConnectionCompleted != null)
                ConnectionCompleted(e);
        }

        public event PacketReceivedEventHandler PacketReceived;

        private void ReportPacketReceived(object state)
        {
            PacketReceivedEventArgs e = state as PacketReceivedEventArgs;
            this.OnPacketReceived(e);
        }

        private void OnPacketReceived(PacketReceivedEventArgs e)
        {
            if (PacketReceived != null)
                PacketReceived(e);
        }

        /// <summary>
        /// Maps task id to its AsyncOperation; a missing entry means the task is ended or stopped.
        /// All reads and writes take the SyncRoot lock.
        /// </summary>
        private Dictionary<object, object> userStateToLifetime = new Dictionary<object, object>();

        private SendOrPostCallback onConnectionCompleted;
        private SendOrPostCallback onPacketReceived;

        /// <summary>
        /// Returns true once the parse is queued and false if starting the asynchronous call
        /// throws; a task id that is already registered throws ArgumentException instead.
        /// </summary>
        public bool BeginParsingTask(int taskId, Stream dataStream, object[] customTaskParameters)
        {
            AsyncOperation asyncOp;

            // The check and the insert share one lock so two callers using the same id cannot both
            // register it.
            lock (((ICollection)userStateToLifetime).SyncRoot)
            {
                if (userStateToLifetime.ContainsKey(taskId))
                    throw new ArgumentException("The deviceID must be unique", "deviceID");

                // The user state's order (id, stream, custom parameters) is what the three GetXxx
                // helpers index into; the operation also captures the caller's synchronization
                // context for later posts.
                asyncOp = AsyncOperationManager.CreateOperation(new object[] { taskId, dataStream, customTaskParameters });
                userStateToLifetime[taskId] = asyncOp;
            }

            CollectInputDelegate del;

            try
            {
                del = new CollectInputDelegate(ParseStream);
                // ParseStream runs on a worker thread with no callback, so completion is reported
                // only through PostCompletion.
                del.BeginInvoke(asyncOp, null, null);
                return true;
            }
            catch
            {
                // Undo the registration so the id can be used again.
                lock (((ICollection)userStateToLifetime).SyncRoot)
                {
                    userStateToLifetime.Remove(taskId);
                }
                return false;
            }
        }

        /// <summary>
        /// Removing the entry is the cancellation signal, because ParsingTaskCanceled returns true
        /// afterwards; unknown ids are ignored, and the operation itself is not completed here.
        /// </summary>
        public void EndParsingTask(int taskId)
        {
            object state;
            lock (((ICollection)userStateToLifetime).SyncRoot)
            {
                userStateToLifetime.TryGetValue(taskId, out state);
            }
            AsyncOperation asyncOp = state as AsyncOperation;

            if (asyncOp != null)
            {
                lock (((ICollection)userStateToLifetime).SyncRoot)
                {
                    userStateToLifetime.Remove(taskId);
                }
            }
        }

        /// <summary>
        /// True when the id has no entry or maps to null, for example after EndParsingTask, after a
        /// non-canceled PostCompletion, or for an id that was never started.
        /// </summary>
        public bool ParsingTaskCanceled(int taskId)
        {
            object state;
            lock (((ICollection)userStateToLifetime).SyncRoot)
            {
                return !userStateToLifetime.TryGetValue(taskId, out state) || state == null;
            }
        }

        protected abstract void ParseStream(AsyncOperation asyncOp);

        /// <summary>
        /// On a normal finish the entry is removed here, while with canceled set it is left as it
        /// is. PostOperationCompleted ends the operation, so PostPacket must not be called with it
        /// afterwards.
        /// </summary>
        protected void PostCompletion(int taskID, AsyncOperation asyncOp, bool canceled, Exception exception)
        {
            if (!canceled)
            {
                lock (((ICollection)userStateToLifetime).SyncRoot)
                {
                    userStateToLifetime.Remove(taskID);
                }
            }

            // Package the results of the operation in a CompletedEventArgs.
            ConnectionCompletedEventArgs e = new ConnectionCompletedEventArgs(taskID, canceled, exception);

            // End the task. The asyncOp object is responsible 
            // for marshaling the call.
            asyncOp.PostOperationCompleted(onConnectionCompleted, e);
        }

        /// <summary>
        /// The handler runs later on the operation's context, so e should not be changed after it
        /// is posted.
        /// </summary>
        protected void PostPacket(AsyncOperation asyncOp, PacketReceivedEventArgs e)
        {
            // Post the PacketReceived event on the correct thread.
            asyncOp.Post(onPacketReceived, e);
        }

        /// <summary>
        /// Unboxes element 0; this throws if the operation's state is not the array built by
        /// BeginParsingTask.
        /// </summary>
        protected int GetTaskIdFromAsyncOp(AsyncOperation asyncOp)
        {
            return (int)((object[])asyncOp.UserSuppliedState)[0];
        }

        protected Stream GetStreamFromAsyncOp(AsyncOperation asyncOp)
        {
            return (Stream)((object[])asyncOp.UserSuppliedState)[1];
        }

        protected object[] GetCustomTaskParameters(AsyncOperation asyncOp)
        { 
            return (object[])((object[])asyncOp.UserSuppliedState)[2];
        }

        /// <summary>
        /// Matches ParseStream's signature so that method can be started with BeginInvoke.
        /// </summary>
        private delegate void CollectInputDelegate(AsyncOperation asyncOp);
    }
}
