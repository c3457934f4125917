using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// A small client of the cloud table (DynamoDB's JSON protocol over HTTP) that keeps the backed-up
/// progress: PUT stores an item, GET reads one back. The request goes to the address in endpoint,
/// signed with AWS Signature Version 4; the callback gets the finished WWW, error or not.
/// </summary>
public static class DDBHelper
{
    public enum DBOperation
    {
        PUT,
        GET
    }

    /// <summary>
    /// The table service's address, region and key, from the settings DDB_ENDPOINT, DDB_REGION,
    /// DDB_ACCESS_KEY and DDB_SECRET_KEY; by default the local table server (stubs/dynalite).
    /// </summary>
    public static string endpoint = Setting("DDB_ENDPOINT", "http://127.0.0.1:4567/");
    static string region = Setting("DDB_REGION", "us-east-1");
    static string accessKey = Setting("DDB_ACCESS_KEY", "local");
    static string secretKey = Setting("DDB_SECRET_KEY", "local");

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// The headers of a request to the table: its target operation, and the X-Amz-Date and Authorization
    /// headers of Signature Version 4, computed from the key, the headers signed and the body.
    /// </summary>
    public static Dictionary<string, string> SignedHeaders(string target, byte[] body)
    {
        Uri uri = new Uri(endpoint);
        string amzDate = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'");
        string scope = amzDate.Substring(0, 8) + "/" + region + "/dynamodb/aws4_request";
        string signedHeaders = "content-type;host;x-amz-date;x-amz-target";
        string canonicalRequest = "POST\n" + uri.AbsolutePath + "\n\n" +
            "content-type:application/x-amz-json-1.0\nhost:" + uri.Authority + "\nx-amz-date:" + amzDate + "\nx-amz-target:" + target + "\n\n" +
            signedHeaders + "\n" + Hex(SHA256.HashData(body));
        string stringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonicalRequest)));

        // The signing key is derived step by step from the secret; its last step, over the string to sign, is the signature.
        byte[] key = Encoding.UTF8.GetBytes("AWS4" + secretKey);
        foreach (string part in new[] { amzDate.Substring(0, 8), region, "dynamodb", "aws4_request", stringToSign })
        {
            key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/x-amz-json-1.0";
        headers["X-Amz-Target"] = target;
        headers["X-Amz-Date"] = amzDate;
        headers["Authorization"] = "AWS4-HMAC-SHA256 Credential=" + accessKey + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + Hex(key);
        return headers;
    }

    static string Hex(byte[] bytes)
    {
        return Convert.ToHexString(bytes).ToLowerInvariant();
    }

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
            byte[] body = Encoding.UTF8.GetBytes(data ?? string.Empty);
            string target = (operation == DBOperation.PUT) ? "DynamoDB_20120810.PutItem" : "DynamoDB_20120810.GetItem";

            WWW www = new WWW(endpoint, body, SignedHeaders(target, body));
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarningFormat("DDB {0} to {1} failed: {2}", operation, endpoint, (www.error + " " + www.text).Trim());
            }
            else
            {
                Debug.LogFormat("DDB {0} to {1}: {2}", operation, endpoint, www.text);
            }

            if (callback != null)
            {
                callback(www);
            }
        }
    }
}
