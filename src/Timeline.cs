/// <summary>
/// A timeline of T values on the shared network clock (PhotonNetwork.time, in seconds).
/// </summary>
public class Timeline<T>
{
    /// <summary>
    /// The given network time relative to now on the network clock: negative for a moment in
    /// the past (e.g. when an RPC was sent), positive for one still to come.
    /// </summary>
    public double RelativeTime(double networkTime)
    {
        return networkTime - PhotonNetwork.time;
    }
}
