// Stands in for NativeShare (yasirkula, global namespace): the OS share sheet. Share() logs what is shared and
// keeps it in NativeShare.lastShared (files, subject, text).
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    public static NativeShare lastShared;

    public List<string> files = new List<string>();
    public string subject;
    public string text;

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        lastShared = this;
        Debug.Log("NativeShare: " + subject + " | " + text + " | " + string.Join(", ", files));
    }
}
