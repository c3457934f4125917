/*
 * Gathers stateless helpers for a Unity game. They cover transform searches and layer changes over
 * hierarchies, vector math for health bars and signed angles, and text formatting. They also parse
 * HTTP statuses and query strings, make random picks and shuffles, and generate and check
 * four-character short ids. The shared state is the LogLevel switch, which every logging helper
 * reads and which also governs the errors the response-code parsers report. The other shared state
 * is the WaitForSeconds cache with its use counts, which WaitForSeconds fills and trims over
 * successive calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public static class Util
{
    /// <summary>
    /// Two levels: OFF mutes every Log helper below, and ON passes messages to Unity's Debug
    /// console.
    /// </summary>
    public enum E_LOGLEVEL
    {
        OFF = 0,
        ON  = 1,
    }
    /// <summary>
    /// Starts OFF, so nothing from the Log helpers, including errors from GetResponseCode, appears
    /// until a caller sets ON.
    /// </summary>
    public static E_LOGLEVEL LogLevel = E_LOGLEVEL.OFF;

    /// <summary>
    /// The way a player's health bar faces: the view direction of the camera that looks at the
    /// arena from behind and above, 45 degrees down.
    /// </summary>
    public static Vector3 DefaultHealthBarForward()
    {
        // A +45 degree turn about X pitches forward (0,0,1) down to about (0, -0.707, 0.707).
        return Quaternion.Euler(45f, 0f, 0f) * Vector3.forward;
    }

    /// <summary>
    /// Where a player's health bar sits, relative to the head it follows: one unit above it.
    /// </summary>
    public static Vector3 DefaultHealthBarOffset()
    {
        return Vector3.up * 1.0f;
    }
    /// <summary>
    /// Replaces each character found in the 78-character table with the one 39 places further on,
    /// wrapping by the modulus; since 39 is half of 78, two passes add 78 to an index and bring it
    /// back to its start. Characters not in the table are copied unchanged, and null input gives an
    /// empty string.
    /// </summary>
    public static string Rot39( string input )
    {
        var keyString = "QDXkW<_(V?cqK.lJ>-*y&zv9prf8biYCFeMxBm6ZnG3H4OuS1UaI5TwtoA#Rs!,7d2@L^gNhj)EP$0";
        var output = (input ?? string.Empty).ToCharArray();

        for (var i = 0; i < output.Length; i++) {
            var keyIndex = keyString.IndexOf(output[i]);
            output[i] = keyIndex >= 0 ? keyString[(keyIndex + 39) % 78] : output[i];
        }

        return new string(output);
    }

    /// <summary>
    /// Picks choices[i] with probability weights[i] over the weight total by drawing a value in [0,
    /// total] and walking the running sum until it reaches the draw. With weights {1, 3} the total
    /// is 4; a draw of 2.5 passes 1 and stops at 4, returning choices[1]. choices needs at least as
    /// many entries as weights.
    /// </summary>
    public static T WeightedChoice<T>( float[] weights, params T[] choices )
    {
        float total = 0.0f;
        foreach ( var weight in weights ) {
            total += weight;
        }
        var val = UnityEngine.Random.Range( 0.0f, total );
        total = 0.0f;
        for ( int i = 0; i < weights.Length; i++ ) {
            total += weights[i];
            if ( val <= total ) {
                return choices[i];
            }
        }
        // Reached when weights is empty or when no running sum reaches the draw.
        return choices[0];
    }
    /// <summary>
    /// Sets the layer on obj and then, depth first, on every descendant; a null obj does nothing.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    public static float AngleSigned(Vector3 v0, Vector3 v1, Vector3 n)
    { // "Oriented angle" between first and second vectors, about third vector normal.
        // The cross product's part along n gives the sign and the dot product the cosine, so Atan2
        // yields degrees from -180 to 180. For v0 = right, v1 = forward and n = up the cross is
        // (0,-1,0), giving Atan2(-1, 0) = -90.
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v0, v1)), Vector3.Dot(v0, v1))*Mathf.Rad2Deg;
    }
    /// <summary>
    /// Depth-first search that tests transform itself, then checks each child's name before
    /// descending into it, returning the first match or null.
    /// </summary>
    public static Transform FindChildRecursive(Transform transform, string name)
    {
        if ( transform.name == name ) {
            return transform;
        }
        Transform result = null;
        foreach ( Transform child in transform ) {
            if ( child.name == name ) {
                result = child;
                return result;
            } else if ( child.childCount > 0 ) {
                result = FindChildRecursive( child, name );
                // Uses Unity's object-to-bool conversion, which is false for null.
                if ( result ) {
                    return result;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Post-order walk: each node is appended after all its descendants, so the starting transform
    /// ends up last. The caller's list is appended to, not cleared.
    /// </summary>
    public static void GetTransformList( Transform transform, List<Transform> tList )
    { // Produces an ordered list of child transforms from deepest to shallowest.
        foreach ( Transform child in transform ) {
            GetTransformList( child, tList );
        }
        tList.Add( transform );
    }
    /// <summary>
    /// Fractional seconds are floored. For 3725 seconds with hours: 1 hour, 3725 % 3600 / 60 = 2
    /// minutes, 3725 % 60 = 5 seconds, so "1:02:05"; without hours, minutes are not capped, giving
    /// "62:05". Zero or negative time returns "0:00" either way.
    /// </summary>
    public static string TimeToString( float time, bool includeHour = true )
    {
        String result = string.Empty;
        if ( time <= 0.0f ){
            result = "0:00";
        } else if ( !includeHour ){
            int minutes = Mathf.FloorToInt(time/60.0f);
            int seconds = Mathf.FloorToInt(time) % 60;
            result = minutes + ":" + seconds.ToString().PadLeft(2, '0');
        } else if ( includeHour ){
            int hours = Mathf.FloorToInt(time/3600.0f);
            int minutes = Mathf.FloorToInt(time) % 3600 / 60;
            int seconds = Mathf.FloorToInt(time) % 60;
            result = hours + ":" + minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
        }

        return result;
    }
    /// <summary>
    /// The tens check sends 11, 12 and 13 (and 111 and so on) to "th": 21 gives "21st", 112 gives
    /// "112th", 3 gives "3rd".
    /// </summary>
    public static string OrdinalSuffix( int number )
    {
        int ones        = number % 10;
        int tens        = number % 100;
        if ( ones == 1 && tens != 11 ) {
            return ""+number+"st";
        } else if ( ones == 2 && tens != 12 ) {
            return ""+number+"nd";
        } else if ( ones == 3 && tens != 13 ) {
            return ""+number+"rd";
        } else {
            return ""+number+"th";
        }
    }
    /// <summary>
    /// Returns 0 when there are no headers, no STATUS entry or an unparsable status; the reason is
    /// logged only while LogLevel is ON.
    /// </summary>
    public static int GetResponseCode( WWW request )
    {
        int responseCode = 0;

        if ( request.responseHeaders == null ) {
            LogError("no response headers.");
        } else {
            if ( !request.responseHeaders.ContainsKey("STATUS") ) {
                LogError("response headers has no STATUS.");
            } else { 
                responseCode = ParseResponseCode( request.responseHeaders["STATUS"] );
            }
        }

        return responseCode;
    }
    /// <summary>
    /// Splits a line such as "HTTP/1.1 404 Not Found" on spaces and parses the second piece, 404.
    /// Fewer than three pieces, or a non-number there, yields 0.
    /// </summary>
    private static int ParseResponseCode( string statusLine )
    {
        int responseCode = 0;

        string[] components = statusLine.Split( new char[]{' '}) ;
        if ( components.Length < 3 ) {
            LogError( "invalid response status: " + statusLine );
        } else { 
            if ( !int.TryParse(components[1], out responseCode) ) {
                LogError("invalid response code: " + components[1]);
            }
        }

        return responseCode;
    }

    /// <summary>
    /// The key is word characters or dots after '?', '|' or '&amp;'; the value runs up to the next
    /// '?', '|', '^' or '&amp;'.
    /// </summary>
    private static readonly Regex _regex = new Regex( @"[?|&]([\w\.]+)=([^?|^&]+)" );
    /// <summary>
    /// Reads pairs from the escaped PathAndQuery without decoding, so "/p?a=1&amp;b=x" gives a =
    /// "1" and b = "x". A repeated key makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> ParseQueryString( Uri uri )
    {
        var match = _regex.Match(uri.PathAndQuery);
        var paramaters = new Dictionary<string, string>();
        while ( match.Success ) {
            paramaters.Add( match.Groups[1].Value, match.Groups[2].Value );
            match = match.NextMatch();
        }
        return paramaters;
    }
    /// <summary>
    /// Never matches t itself: at each level Transform.Find searches the direct children, and also
    /// accepts a slash path, before the search descends into each child in turn.
    /// </summary>
    public static Transform FindDeepChild(Transform t, string tName)
    {
        //DFS
        Transform ret;
        ret = t.Find(tName);
        if (ret != null)return ret;
        foreach (Transform i in t)
        {
            if(i != t)
            {
                ret = FindDeepChild(i, tName);
                if (ret != null) return ret;
            }   
        }
        return null;
    }
    /// <summary>
    /// Fisher-Yates shuffle in place: each step swaps position n with a random index from 0 to n,
    /// since the integer Random.Range excludes its upper bound. Lists of zero or one item stay as
    /// they are.
    /// </summary>
    public static void Shuffle<T>( this IList<T> list )
    {
        int n = list.Count;  
        while (n > 1) {  
            n--;  
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }
    }

    private const string idLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ";
    private const string idNumbers = "23456789";
    private const int    idLength = 4;
    private const int    cleanupSize = 60;
    private const float  wwwTimeout = 5.0f;
    /// <summary>
    /// Reseeds the shared UnityEngine.Random from the tick count, which also resets the sequence
    /// WeightedChoice and Shuffle draw from afterwards. Ids come out as letter, letter, digit,
    /// letter, such as "KD7R".
    /// </summary>
    public static string CreateShortId()
    {   
        UnityEngine.Random.InitState( System.Environment.TickCount );
        string shortId = string.Empty;

        for ( int i = 0; i < idLength; i++ ) {
            if ( i == 2 || i == 6 ) {
                shortId += idNumbers[UnityEngine.Random.Range(0, idNumbers.Length)];
            } else {
                shortId += idLetters[UnityEngine.Random.Range(0, idLetters.Length)];
            }           
        }
        return shortId;
    }
    /// <summary>
    /// 'k' becomes 'K', '7' passes through, and anything outside both sets, such as 'o' or '1',
    /// becomes '\0'.
    /// </summary>
    public static char FilterShortIdInput( char inputChar )
    { // Converts possible input strings to Friend Code format.
        if ( idLetters.Contains(char.ToUpper(inputChar).ToString()) ) {
            return char.ToUpper(inputChar);
        } else if ( idNumbers.Contains(inputChar.ToString()) ) {
            return inputChar;
        } else {
            return '\0';
        }
    }
    /// <summary>
    /// Checks only the character set, not the length or the digit position; lowercase letters fail
    /// and an empty string passes.
    /// </summary>
    public static bool HasValidCharactersForShortId( string id )
    {
        foreach ( var c in id ) {
            if ( !idNumbers.Contains(c.ToString()) && 
                 !idLetters.Contains(c.ToString()) ) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Needs exactly four characters, with a digit at index 2 and uppercase id letters elsewhere,
    /// the pattern CreateShortId produces.
    /// </summary>
    public static bool IsValidShortId( string id )
    {
        if ( string.IsNullOrEmpty(id) || id.Length != idLength ) {
            return false;
        }
        for ( int i = 0; i < idLength; i++ ) {
            if ( i == 2 || i == 6 ) {
                if ( !idNumbers.Contains(id[i].ToString()) ) {
                    return false;
                }
            } else if ( !idLetters.Contains(id[i].ToString()) ) {
                return false;
            }
        }
        return true;
    }




    /// <summary>
    /// A cube 10000 units on a side, centred on the origin.
    /// </summary>
    static Bounds maxBounds = new Bounds(Vector3.zero, Vector3.one*10000.0f); // Impossibly big, serious industrial overkill.
    public static void MaximizeBoundsForAR( GameObject obj )
    { // Frustum culling sometimes gets really wonky inside an ARCore world.
        // Outside AR mode nothing changes; otherwise every MeshFilter under obj, inactive ones
        // included, gets the huge bounds.
        if ( !ArMatchManager.inArMode ) return;
        
        var filters = obj.GetComponentsInChildren<MeshFilter>(true);
        foreach ( var filter in filters ) {
            filter.mesh.bounds = maxBounds;
        }
    }

    /// <summary>
    /// Cached WaitForSeconds objects keyed by rounded duration; _intervalUses counts requests per
    /// key and drives eviction.
    /// </summary>
    private static Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(100);
    private static Dictionary<float, int> _intervalUses = new Dictionary<float, int>();
    private static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    private static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();
    private static int wfsCount = 0;

    public static WaitForEndOfFrame WaitForEndOfFrame { get { return _endOfFrame; } }
    public static WaitForFixedUpdate WaitForFixedUpdate { get { return _fixedUpdate; } }

    /// <summary>
    /// Durations below round get a fresh uncached object. Others snap to a multiple of round: 1.234
    /// with round 0.1 becomes Round(12.34) * 0.1 = 1.2, so nearby durations share one object.
    /// </summary>
    public static WaitForSeconds WaitForSeconds( float seconds, float round = 0.1f )
    { // Simply a more efficient use of the built-in WaitForSeconds Class.
        if ( round < 0.1f ){ // Tiny rounds would defeat the purpose.
            round = 0.1f;
        }
        if ( seconds < round ) {
            return new WaitForSeconds( seconds );
        }
        seconds = Mathf.Max( Mathf.Round(seconds/round)*round, round );
        
        if ( !_timeInterval.ContainsKey( seconds ) ) {
            _timeInterval.Add( seconds, new WaitForSeconds( seconds ) );
        }
        if ( !_intervalUses.ContainsKey( seconds ) ){
            _intervalUses.Add( seconds , 0 );
        }
        _intervalUses[seconds]++;
        wfsCount++;
        
        // On every 1000th cached request, if 60 or more entries are cached, the least-requested
        // half of all counted keys, at most 60, is evicted. Counts are kept, so evicted keys still
        // join later sorts; removing an uncached key does nothing.
        if ( wfsCount%1000 == 0 ) {
            if ( _timeInterval.Count >= cleanupSize ) {
                var wfs = _timeInterval[seconds];
                List<float> secondsHistory = new List<float>( _intervalUses.Keys );
                secondsHistory.Sort( (a, b) => _intervalUses[a].CompareTo(_intervalUses[b]) );
                for ( int i = 0; i < 60 && i < secondsHistory.Count/2; i++ ) {
                    _timeInterval.Remove( secondsHistory[i] );
                }
                // The current key may have just been evicted, so its saved object is put back
                // before the lookup below.
                if ( !_timeInterval.ContainsKey( seconds ) ) {
                    _timeInterval.Add( seconds, wfs );
                }
            }
        }
        
        return _timeInterval[ seconds ];
    }
    /// <summary>
    /// Polls each frame until the request finishes or five seconds of Time.time pass. A timeout or
    /// a non-empty error calls fail, and a clean finish calls success. Each path disposes the
    /// request only after its callback. A null request ends at once, calling neither.
    /// </summary>
    public static IEnumerator WWWTimeout( WWW www, Action success, Action fail = null )
    { // Usage: 
        //   StartCoroutine( Util.WWWTimeout( yourWWW, successCallback, failCallback )); 
        if ( www == null ) {
            yield break;
        }
        float timeout = Time.time + wwwTimeout;
		while ( !www.isDone ) {
			if ( Time.time >= timeout ) {
				if ( fail != null ) {
					fail();
				}
				www.Dispose();
				yield break;
			}
			yield return null;
		}
		if ( !string.IsNullOrEmpty(www.error) ) {
			if ( fail != null ) {
				fail();
			}
			www.Dispose();
			yield break;
		}
		if ( success != null ) {
			success();
		}
		www.Dispose();
    }
    public static Transform GetRootTransform( Transform t )
    { // Recursively searches until you hit the top of the Transform parent chain.
        if ( t.parent == null ) {
            return t;
        }
        return GetRootTransform( t.parent );
    }

    /// <summary>
    /// Each Log helper forwards to the matching Debug call only while LogLevel is ON.
    /// </summary>
    public static void Log( string str )
    {
        if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.Log(str);
        }
    }
    public static void LogFormat( string fmt, params object[] vals )
    {
            if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.LogFormat( fmt, vals );
        }
    }
    public static void LogError( string str )
    {
            if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.LogError( str );
        }
    }
    public static void LogErrorFormat( string fmt, params object[] vals )
    {
            if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.LogErrorFormat( fmt, vals );
        }
    }
    public static void LogWarning( string str )
    {
            if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.LogWarning( str );
        }
    }
    public static void LogWarningFormat( string fmt, params object[] vals )
    {
            if ( LogLevel == E_LOGLEVEL.ON ) {
            Debug.LogWarningFormat( fmt, vals );
        }
    }
}
