// Stands in for NativeShare (the device share sheet; global namespace). There is no share sheet here:
// Share prints what would be shared (text, subject, files) and the sheet counts as closed at once:
// the callback set with SetCallback hears CLOSED.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    private readonly List<string> files = new List<string>();
    private string subject = string.Empty;
    private string text = string.Empty;
    private System.Action<VoxelBusters.NativePlugins.eShareResult> callback;

    public NativeShare AddFile(string filePath)
    {
        if (!string.IsNullOrEmpty(filePath))
        {
            files.Add(filePath);
        }
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject ?? string.Empty;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text ?? string.Empty;
        return this;
    }

    public NativeShare SetCallback(System.Action<VoxelBusters.NativePlugins.eShareResult> callback)
    {
        this.callback = callback;
        return this;
    }

    public void Share()
    {
        Debug.Log(string.Format("Share: subject \"{0}\", text \"{1}\", files [{2}]", subject, text, string.Join(", ", files)));
        Debug.Log("Share: sheet closed");
        if (callback != null)
        {
            callback(VoxelBusters.NativePlugins.eShareResult.CLOSED);
        }
    }
}
