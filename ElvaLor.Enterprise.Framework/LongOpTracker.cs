/*
 * Tracks long operations on two sides. On the server, LongOpTrackerOnServer keeps one record per
 * id, bound to a session: AddTrackedRequest opens it, FinishRequest stores a result, and
 * GetRequestResult hands that result out once to the matching session. On the client,
 * LongOpTrackerOnClient polls registered check delegates on a timer and calls the report delegate
 * once a check says the request is finished, gone or failed. CheckArgs reuses the server's state
 * enum, so a check can pass on a state such as the one GetRequestState returns.
 */
#pragma warning disable 649

using System;
using System.Collections.Generic;
using System.Timers;

using NLog;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Holds the pair of callbacks for one polled request: PerformCheck gets the request id, and
    /// ReportResult receives the finished result or null.
    /// </summary>
    public class TrackedRequestOnClient
    {
        public class CheckArgs
        {
            public TrackedRequestOnServer.TrackedRequestState State { get; set; }

            public object Result { get; set; }
        }
        public delegate TrackedRequestOnClient.CheckArgs PerformCheckDelegate(Guid id);
        public delegate void ReportResultDelegate(object result);

        public PerformCheckDelegate PerformCheck;
        public ReportResultDelegate ReportResult;
    }

    public sealed class LongOpTrackerOnClient
    {
        /// <summary>
        /// Marked volatile so the double-checked test in Instance reads a fully published instance.
        /// </summary>
        private static volatile LongOpTrackerOnClient _instance;

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Kept separate from SyncRoot because it serializes timer ticks: System.Timers.Timer can
        /// raise Elapsed on another pool thread while a previous handler is still running.
        /// </summary>
        private static readonly object TimerSync = new object();

        private readonly Timer timer;

        private readonly Dictionary<Guid, TrackedRequestOnClient> trackedRequests;

        private LongOpTrackerOnClient()
        {
            trackedRequests = new Dictionary<Guid, TrackedRequestOnClient>();

            // The interval starts at 2000 ms and CheckRequest raises it to 10000 ms, so a batch is
            // first checked after 2 s and then every 10 s.
            timer = new Timer(2000);

            timer.Elapsed += CheckRequest;
        }

        ~LongOpTrackerOnClient()
        {
            lock (SyncRoot)
            {
                if (timer.Enabled)
                {
                    timer.Stop();
                }
            }
        }

        public static LongOpTrackerOnClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null) _instance = new LongOpTrackerOnClient();
                    }
                }

                return _instance;
            }
        }

        public Guid AddTrackedRequest(TrackedRequestOnClient.PerformCheckDelegate check,
            TrackedRequestOnClient.ReportResultDelegate report)
        {
            lock (SyncRoot)
            {
                var trackedRequest = new TrackedRequestOnClient
                {
                    PerformCheck = check,
                    ReportResult = report
                };

                // The id is generated here, not by the caller, and AbortRequest takes this id.
                var id = Guid.NewGuid();

                trackedRequests.Add(id, trackedRequest);

                // Only an idle timer is restarted and reset to 2000 ms; a request added while
                // polling is running waits for the next 10 s tick.
                if (!timer.Enabled)
                {
                    timer.Interval = 2000;
                    timer.Start();
                }

                return id;
            }
        }

        public void AbortRequest(Guid id)
        {
            lock (SyncRoot)
            {
                if (trackedRequests.ContainsKey(id))
                    trackedRequests.Remove(id);
            }
        }

        private void CheckRequest(object sender, EventArgs e)
        {
            lock (TimerSync)
            {
                timer.Interval = 10000;

                // Checks run on a snapshot copied under SyncRoot, so slow checks and callbacks do
                // not hold that lock and do not block AddTrackedRequest or AbortRequest on other
                // threads. A request aborted after the copy is still checked in this pass.
                var requests = new Dictionary<Guid, TrackedRequestOnClient>();

                lock (SyncRoot)
                {
                    foreach (var id in trackedRequests.Keys)
                    {
                        requests[id] = trackedRequests[id];
                    }
                }

                var deleteList = new List<Guid>();

                foreach (var id in requests.Keys)
                {
                    object result = null;
                    bool needToReport = false;

                    // A check that throws is handled like a null result: the request is reported
                    // and removed, and later requests are still checked.
                    TrackedRequestOnClient.CheckArgs args;
                    try
                    {
                        args = requests[id].PerformCheck(id);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetCurrentClassLogger().Error(ex, $"Check of long request '{id}' failed");
                        args = null;
                    }

                    // trs_NotFound reports null, trs_Finished (or any alias of it) reports
                    // args.Result, and a null args reports null. Each of these removes the
                    // request, while trs_InProgress keeps it for the next tick.
                    if (args != null)
                    {
                        if (args.State == TrackedRequestOnServer.TrackedRequestState.trs_NotFound)
                        {
                            needToReport = true;
                            deleteList.Add(id);
                        }
                        else if (args.State == TrackedRequestOnServer.TrackedRequestState.trs_Finished)
                        {
                            needToReport = true;
                            result = args.Result;
                            deleteList.Add(id);
                        }
                    }
                    else
                    {
                        needToReport = true;
                        deleteList.Add(id);
                    }

                    if (needToReport)
                    {
                        // Without a report delegate the result is dropped, but the request is
                        // still removed.
                        if (requests[id].ReportResult != null)
                            requests[id].ReportResult(result);
                    }
                }

                // Removal happens under SyncRoot after all checks, and the timer stops once
                // nothing is left; AddTrackedRequest starts it again.
                lock (SyncRoot)
                {
                    foreach (var id in deleteList)
                    {
                        trackedRequests.Remove(id);
                    }

                    if (trackedRequests.Count == 0 && timer.Enabled)
                    {
                        timer.Stop();
                    }
                }
            }
        }
    }

    public class TrackedRequestOnServer
    {
        /// <summary>
        /// Values are trs_NotFound = 0, trs_InProgress = 1 and trs_Finished = 2. Finished, Executed
        /// and Completed are aliases equal to trs_Finished, so a comparison against any of them
        /// matches.
        /// </summary>
        public enum TrackedRequestState
        {
            trs_NotFound,

            trs_InProgress,

            trs_Finished,

            Finished = trs_Finished,
            Executed = trs_Finished,
            Completed = trs_Finished
        }

        public bool IsComplete;

        public object Result;

        public string SessionId;
    }

    public sealed class LongOpTrackerOnServer
    {
        private static volatile LongOpTrackerOnServer g_instance;

        private static readonly object SyncRoot = new object();

        private readonly Dictionary<Guid, TrackedRequestOnServer> trackedRequests =
            new Dictionary<Guid, TrackedRequestOnServer>();

        public static LongOpTrackerOnServer Instance
        {
            get
            {
                if (g_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (g_instance == null) g_instance = new LongOpTrackerOnServer();
                    }
                }

                return g_instance;
            }
        }

        public TrackedRequestOnServer.TrackedRequestState GetRequestState(Guid id, string sessionId)
        {
            lock (SyncRoot)
            {
                // A request owned by another session is reported as trs_NotFound, the same as an
                // unknown id, so callers cannot tell the two apart.
                if (!trackedRequests.ContainsKey(id) || !trackedRequests[id].SessionId.Equals(sessionId))
                    return TrackedRequestOnServer.TrackedRequestState.trs_NotFound;

                if (trackedRequests[id].IsComplete)
                    return TrackedRequestOnServer.TrackedRequestState.trs_Finished;
                return TrackedRequestOnServer.TrackedRequestState.trs_InProgress;
            }
        }

        public object GetRequestResult(Guid id, string sessionId)
        {
            lock (SyncRoot)
            {
                // GetRequestState takes SyncRoot again on the same thread, which Monitor allows.
                if (GetRequestState(id, sessionId) != TrackedRequestOnServer.TrackedRequestState.trs_Finished)
                    return null;

                var result = trackedRequests[id].Result;

                // The entry is removed on read, so the result is handed out once; a second call
                // sees trs_NotFound and returns null.
                trackedRequests.Remove(id);

                return result;
            }
        }

        public void AddTrackedRequest(Guid id, string sessionID)
        {
            lock (SyncRoot)
            {
                // Dictionary.Add throws ArgumentException if the id is already tracked.
                trackedRequests.Add(id, new TrackedRequestOnServer
                {
                    Result = null,
                    IsComplete = false,
                    SessionId = sessionID
                });
            }
        }

        /// <summary>
        /// Does not check the session. An id that was aborted or already collected is ignored,
        /// while finishing the same id twice throws.
        /// </summary>
        public void FinishRequest(Guid id, object result)
        {
            LogManager.GetCurrentClassLogger().Trace($"Finish long request '{id}'");

            lock (SyncRoot)
            {
                if (!trackedRequests.ContainsKey(id))
                    return;

                if (trackedRequests[id].IsComplete)
                    throw new ArgumentException(string.Format("TrackedRequest with id={0} was already finished", id));

                trackedRequests[id].IsComplete = true;
                trackedRequests[id].Result = result;
            }
        }

        public void AbortRequest(Guid id, string sessionID)
        {
            lock (SyncRoot)
            {
                if (!trackedRequests.ContainsKey(id))
                    return;

                // Aborting another session's request throws, whereas an unknown id is ignored.
                if (!trackedRequests[id].SessionId.Equals(sessionID))
                    throw new ArgumentException(
                        string.Format("This user cannot access TrackedRequest with id={0}", id));

                trackedRequests.Remove(id);
            }
        }
    }
}
