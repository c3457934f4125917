using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A small client of the cloud table (DynamoDB's JSON protocol over HTTP) that keeps the backed-up
/// progress: PUT stores an item, GET reads one back. The request goes to the address in endpoint;
/// the callback gets the finished WWW, error or not.
/// </summary>
public static class DDBHelper
{
    public enum DBOperation
    {
        PUT,
        GET
    }

    /// <summary>
    /// The address of the table's HTTP service. No server of the game is reachable from here, so it
    /// points at this machine's discard port and every request ends in the callers' error path.
    /// </summary>
    public static string endpoint = "http://127.0.0.1:9/ddb";

    public class DynamoDBHTTP : MonoBehaviour
    {
        private static DynamoDBHTTP instance;

        /// <summary>
        /// The requests' coroutines run on a hidden object of their own, kept across scene loads.
        /// </summary>
        public static DynamoDBHTTP Instance()
        {
            if (instance == null)
            {
                GameObject host = new GameObject("DynamoDBHTTP");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<DynamoDBHTTP>();
            }
            return instance;
        }

        public void SendWWWRequest(DBOperation operation, string data, Action<WWW> callback)
        {
            StartCoroutine(Send(operation, data, callback));
        }

        private IEnumerator Send(DBOperation operation, string data, Action<WWW> callback)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/x-amz-json-1.0";
            headers["X-Amz-Target"] = (operation == DBOperation.PUT) ? "DynamoDB_20120810.PutItem" : "DynamoDB_20120810.GetItem";

            WWW www = new WWW(endpoint, Encoding.UTF8.GetBytes(data ?? string.Empty), headers);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarningFormat("DDB {0} to {1} failed: {2}", operation, endpoint, www.error);
            }

            if (callback != null)
            {
                callback(www);
            }
        }
    }
}
