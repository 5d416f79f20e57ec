using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace WebOperator
{
    //requests to the ranking server, each a coroutine; network and HTTP errors go to err
    public static class WebOperatorFunctions
    {
        //host:port of the ranking server (HTTP) and the NTP server (UDP); the host sets it
        public static string Server_Address = "127.0.0.1:8080";

        private static string Url(string path)
        {
            return "http://" + Server_Address + path;
        }

        /// <summary>
        /// req is disposed after err or ok returns, so callbacks must read the response before
        /// returning and not keep req.
        /// </summary>
        private static IEnumerator Send(UnityWebRequest req, Action<UnityWebRequest> err, Action<UnityWebRequest> ok)
        {
            using (req)
            {
                yield return req.SendWebRequest();
                // HTTP error statuses such as 404 go to err, not ok.
                if (req.isNetworkError || req.isHttpError)
                    err(req);
                else
                    ok(req);
            }
        }

        private static IEnumerator Get<T>(string path, Action<UnityWebRequest> err, Action<T> ok)
        {
            // The body is parsed only on success. The request and its URL, with Server_Address as
            // it is now, are made when this is called, not when the coroutine starts.
            return Send(UnityWebRequest.Get(Url(path)), err, req => ok(JsonConvert.DeserializeObject<T>(req.downloadHandler.text)));
        }

        private static IEnumerator Post(string path, Dictionary<string, string> form, Action<UnityWebRequest> err, Action<UnityWebRequest> ok)
        {
            // UnityWebRequest.Post with a dictionary sends the fields form-urlencoded.
            return Send(UnityWebRequest.Post(Url(path), form), err, ok);
        }

        public static IEnumerator GetTpBoolProcedure(Action<UnityWebRequest> err, Action<WebModels.TpBoolResult> ok)
        {
            return Get("/tp", err, ok);
        }

        //ok's float: the seconds the request took, added to the server's time
        public static IEnumerator GetServerTimeProcedure(Action<UnityWebRequest> err, Action<WebModels.ServerTime, float> ok)
        {
            // Read when the procedure is called, not when the coroutine starts, so any wait before
            // StartCoroutine is counted in the float.
            float send_time = Time.realtimeSinceStartup;
            return Get<WebModels.ServerTime>("/time", err, t => ok(t, Time.realtimeSinceStartup - send_time));
        }

        //a pretended refresh: only waits a little
        public static IEnumerator GetTimeKillerProcedure(Action ok)
        {
            yield return new WaitForSecondsRealtime(0.5f);
            ok();
        }

        public static IEnumerator GetTopRankingListProcedure(int count, Action<UnityWebRequest> err, Action<List<WebModels.UserViewItem>> ok)
        {
            return Get("/rank/top?count=" + count, err, ok);
        }

        //404 when the player is not on this week's list
        public static IEnumerator GetNearRankingListProcedure(int count, string device_id, Action<UnityWebRequest> err, Action<List<WebModels.UserViewItem>> ok)
        {
            // device_id is escaped because it goes into the query string; count is an int and
            // needs no escaping.
            return Get("/rank/near?count=" + count + "&device_id=" + Uri.EscapeDataString(device_id), err, ok);
        }

        public static IEnumerator GetHOFListProcedure(int room_offset, int room_count, Action<UnityWebRequest> err, Action<List<WebModels.HofUserItem>> ok)
        {
            return Get("/hof?offset=" + room_offset + "&count=" + room_count, err, ok);
        }

        //ok's request carries a WebModels.UserInfoUpdateResponse
        public static IEnumerator UpdateUserGameInfoProcedure(string device_id, string password, int score, int kill, int time, int wave, Action<UnityWebRequest> err, Action<UnityWebRequest> ok)
        {
            return Post("/user/update", Record(device_id, password, score, kill, time, wave), err, ok);
        }

        public static IEnumerator UpdateUserRegisterInfoProcedure(string device_id, string password, string nickname, string new_password, Action<UnityWebRequest> err, Action<UnityWebRequest> ok)
        {
            return Post("/user/register", new Dictionary<string, string> { { "device_id", device_id }, { "password", password }, { "nickname", nickname }, { "new_password", new_password } }, err, ok);
        }

        public static IEnumerator UploadUserInfoProcedure(string device_id, string password, string nickname, int score, int kill, int time, int wave, Action<UnityWebRequest> err, Action<UnityWebRequest> ok)
        {
            Dictionary<string, string> form = Record(device_id, password, score, kill, time, wave);
            // Same fields as UpdateUserGameInfoProcedure, plus nickname.
            form["nickname"] = nickname;
            return Post("/user/upload", form, err, ok);
        }

        private static Dictionary<string, string> Record(string device_id, string password, int score, int kill, int time, int wave)
        {
            return new Dictionary<string, string> { { "device_id", device_id }, { "password", password }, { "score", score.ToString() }, { "kill", kill.ToString() }, { "time", time.ToString() }, { "wave", wave.ToString() } };
        }
    }
}
