using System.Collections;

/// <summary>
/// A coroutine run on the shared CoroutineManager instead of on the object that made it, so it
/// can be killed from anywhere. running turns false when the coroutine ends or is killed.
/// </summary>
public class Job
{
    private IEnumerator coroutine;
    private int runs;

    public bool running { get; private set; }

    /// <summary>
    /// With start the job runs at once. Its first step always comes on the next frame, so a job
    /// made while a state or a match is being entered (the tutorial's StartMatch, which places
    /// the player that MatchManager.Start makes after starting it) does not act before that entry
    /// finishes; wait asks for that explicitly.
    /// </summary>
    public Job(IEnumerator coroutine, bool start = true, bool wait = false)
    {
        this.coroutine = coroutine;
        if (start)
        {
            Start();
        }
    }

    public void Start()
    {
        if (running || coroutine == null)
        {
            return;
        }
        running = true;
        runs++;
        CoroutineManager.instance.StartCoroutine(Run(runs));
    }

    /// <summary>
    /// Stops the job; the coroutine is not stepped again, even when the kill comes from inside
    /// one of its own steps.
    /// </summary>
    public void Kill()
    {
        running = false;
    }

    /// <summary>
    /// run tells this pass apart from a later Start after a Kill, which must not share steps.
    /// </summary>
    private IEnumerator Run(int run)
    {
        yield return null;
        while (running && run == runs)
        {
            bool moved;
            try
            {
                moved = coroutine.MoveNext();
            }
            catch
            {
                // The engine logs the error and drops the coroutine, as it would any other.
                if (run == runs)
                {
                    running = false;
                }
                throw;
            }
            if (!moved)
            {
                break;
            }
            if (!running || run != runs)
            {
                yield break;
            }
            yield return coroutine.Current;
        }
        if (run == runs)
        {
            running = false;
        }
    }
}
