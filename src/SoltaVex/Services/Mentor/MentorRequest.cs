/*
 * Wraps one signed form POST to the Mentor service. Send flattens the stored data into string
 * fields, removes any old signature, adds a fresh HMAC signature and posts the fields with
 * UnityWebRequest, polling each frame until the request ends, fails or passes requestTimeOut. The
 * outcome goes to onResponseCallback together with the original unflattened data, and isDone is
 * false only while Send is running.
 */
using SoltaVex.ThirdParty.LitJson;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace SoltaVex.Services.Mentor
{
    public class MentorRequest
    {
        public delegate void MentorResponseHandler(string text, WebRequestStatus responseCategory, Hashtable data, string error);
        /// <summary>
        /// Largest number of events MentorLogger puts into one batch.
        /// </summary>
        public const int MAX_BATCH_SIZE = 100;

        public MentorResponseHandler onResponseCallback { private get; set; }
        public bool isDone { get; private set; }

        private string _url;
        private Hashtable _eventData;

        public MentorRequest(string url, Hashtable eventData)
        {
            _url = url;
            _eventData = eventData;

            // Starts as done, so a request that has not been sent yet counts as idle.
            isDone = true;
        }

        public IEnumerator Send()
        {
            isDone = false;

            //compile stats for signature here
            Hashtable formattedData = FormatData(_eventData.Keys);
            // The signature covers the flattened fields, which are the same strings that are then
            // posted.
            HMACAuthenticator.SignData(formattedData, Mentor.Instance.config.appSecret);

            WWWForm form = new WWWForm();

            foreach (string key in formattedData.Keys)
            {
                form.AddField(key, formattedData[key].ToString());
            }

            using (UnityWebRequest request = UnityWebRequest.Post(_url, form))
            {
                System.DateTime end = System.DateTime.UtcNow.AddSeconds(Mentor.Instance.config.requestTimeOut);

                request.SendWebRequest();

                // Leaves the loop on completion or on an HTTP or network error; on every other
                // frame it checks the deadline.
                while (!request.isHttpError && !request.isNetworkError && !request.isDone)
                {
                    if (System.DateTime.UtcNow > end)
                    {
                        // Request Timed Out.
                        request.Abort();
                        // On timeout the request is aborted and reported as Incomplete with empty
                        // text; the normal response logging and callback below are skipped.
                        TimeOutLog();

                        if (onResponseCallback != null)
                            onResponseCallback(string.Empty, WebRequestStatus.Incomplete, _eventData, "Request Timed Out");

                        isDone = true;
                        yield break;
                    }

                    yield return null;
                }

                ResponseLogs(request);

                if (onResponseCallback != null)
                    onResponseCallback(request.downloadHandler.text, request.GetResponseCategory(), _eventData, request.error);
            }

            // Also reached after the response callback, so the caller sees isDone only after
            // OnRequestResponse has run.
            isDone = true;
        }

        /// <summary>
        /// Turns each value into a string: a List&lt;Hashtable&gt; becomes a JSON array, a
        /// Hashtable a JSON object, a bool 1 or 0, and anything else its ToString.
        /// </summary>
        private Hashtable FormatData(ICollection keys)
        {
            Hashtable results = new Hashtable();
            foreach (string key in _eventData.Keys)
            {
                if (_eventData[key] is List<Hashtable>)
                {
                    List<Hashtable> eventData = _eventData[key] as List<Hashtable>;

                    Hashtable[] eventDataArray = new Hashtable[eventData.Count];

                    for (int i = 0; i < eventData.Count; i++)
                    {
                        eventDataArray[i] = eventData[i];
                    }

                    results[key] = JsonMapper.ToJson(eventDataArray);
                }
                else if (_eventData[key] is Hashtable)
                {
                    results[key] = JsonMapper.ToJson(_eventData[key]);
                }
                else if (_eventData[key] is bool)
                {
                    results[key] = (bool)_eventData[key] ? "1" : "0";
                }
                else
                {
                    results[key] = _eventData[key].ToString();
                }
            }

            // A signature already present in the data is dropped so it is not part of the signed
            // text; SignData then adds the new one.
            if (results.ContainsKey("signature"))
                results.Remove("signature");
            return results;
        }

        private void TimeOutLog()
        {
            if (Mentor.Instance.config.showEventResponse)
            {
            }
        }

        private void ResponseLogs(UnityWebRequest response)
        {
            if (Mentor.Instance.config.showEventResponse)
            {
                if (string.IsNullOrEmpty(response.error))
                {
                    try
                    {
                        Hashtable responseData = JsonMapper.ToObject<Hashtable>(response.downloadHandler.text);
                        string eventType = _eventData["event"] != null ? _eventData["event"].ToString() : "BatchEvent";
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
    }
}
