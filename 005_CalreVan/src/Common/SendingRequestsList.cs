using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CalreVan.Request;
using CalreVan.Response;

namespace CalreVan.Common
{
    /// <summary>
    /// Requests that still wait for their answers: the ones the client sent and the ones the
    /// server sent. An entry leaves the list when every confirmation it expects has come, when
    /// one of them is an error, or when it waited longer than Timeout; a sent request that times
    /// out is reported through OnError.
    /// </summary>
    public class SendingRequestsList
    {
        private readonly List<SendingRequestItem> items = new List<SendingRequestItem>();
        private readonly object sync = new object();
        private Timer timer;

        public event EventHandler<OAPExceptionEventArgs> OnError;

        /// <summary>
        /// Milliseconds an entry may wait for its answers.
        /// </summary>
        public int Timeout { get; set; } = 60000;

        public void Start()
        {
            Stop();
            timer = new Timer(RemoveExpired, null, 1000, 1000);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        public void Add(SendingRequestItem item)
        {
            lock (sync)
                items.Add(item);
        }

        public void Clear()
        {
            lock (sync)
                items.Clear();
        }

        /// <summary>
        /// The request that a response with this id answers, a sent one before a received one.
        /// </summary>
        public SendingRequestItem GetItem(string requestId)
        {
            lock (sync)
                return Find(requestId, OAPMessageSource.Server);
        }

        /// <summary>
        /// The sent OA-XML request with this service id.
        /// </summary>
        public SendingRequestItem GetItemMessageRequest(string serviceId)
        {
            if (string.IsNullOrEmpty(serviceId))
                return null;
            lock (sync)
                return items.LastOrDefault(x => x.Data.Source != OAPMessageSource.Server && x.ServiceId == serviceId.ToLower());
        }

        /// <summary>
        /// A request from the server may be the reply to a sent request that waits for one, such
        /// as a confirmation response to a message with confirmation request. Returns true when
        /// that sent request is then complete.
        /// </summary>
        public bool VerifyRequest(OAPRequest request)
        {
            var serviceId = request?.Body?.ServiceId;
            if (string.IsNullOrEmpty(serviceId))
                return false;
            lock (sync)
            {
                var item = items.LastOrDefault(x => x.Data.Source != OAPMessageSource.Server && x.WaitForResponse &&
                                                    !x.ResponseReturned && x.ServiceId == serviceId.ToLower());
                if (item == null)
                    return false;
                item.ResponseReturned = true;
                return IsComplete(item);
            }
        }

        /// <summary>
        /// Stores the status of a response in the request it answers. Returns true when that
        /// request is complete or the status is an error.
        /// </summary>
        public bool VerifyResponseToRemove(OAPResponse response)
        {
            if (response == null)
                return false;
            lock (sync)
            {
                var item = Find(response.RequestId, response.Source);
                if (item == null)
                    return false;
                var status = response.ResponseStatus;
                if (status != null && status.StatusType >= 1 && status.StatusType <= 3)
                {
                    item.ModifyResponseStatusList((OAPResponseStatusResultEnum)status.StatusType, status, true);
                    if (status.IsError)
                        return true;
                }
                if (response.Body?.OAService?.MessageBody != null)
                    item.ResponseReturned = true;
                return IsComplete(item);
            }
        }

        public void Remove(string requestId)
        {
            lock (sync)
                items.RemoveAll(x => x.Data.RequestId == requestId?.ToLower());
        }

        /// <summary>
        /// Removes the request with this id and every entry with the same service id.
        /// </summary>
        public void RemoveByServiceId(string requestId, string serviceId)
        {
            lock (sync)
                items.RemoveAll(x => x.Data.RequestId == requestId?.ToLower() ||
                                     (!string.IsNullOrEmpty(serviceId) && x.ServiceId == serviceId.ToLower()));
        }

        public void RemoveMessagesAfterSubscriptionStop(OAPMessageAction action)
        {
            lock (sync)
                items.RemoveAll(x => x.Data.Action == action);
        }

        /// <summary>
        /// The entry with this id whose source differs from the given one, so that a response
        /// finds the request of the other side.
        /// </summary>
        private SendingRequestItem Find(string requestId, OAPMessageSource answerSource)
        {
            var id = requestId?.ToLower();
            return items.LastOrDefault(x => x.Data.RequestId == id && x.Data.Source != answerSource)
                   ?? items.LastOrDefault(x => x.Data.RequestId == id);
        }

        private static bool IsComplete(SendingRequestItem item)
        {
            return item.ResponseReturned && item.ResponseResultList.All(x => !x.IsUsed || x.Value != null);
        }

        private void RemoveExpired(object state)
        {
            List<SendingRequestItem> expired;
            lock (sync)
            {
                expired = items.Where(x => (DateTime.Now - x.Data.GeneratedDate).TotalMilliseconds > Timeout).ToList();
                items.RemoveAll(expired.Contains);
            }
            foreach (var item in expired.Where(x => x.Data.Source != OAPMessageSource.Server))
                OnError?.Invoke(this, new OAPExceptionEventArgs(item.Data.Action, "No response from the Unite server"));
        }
    }
}
