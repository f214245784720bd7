/*
 * One row of the file browser. Item_Click either wraps an mp3 path in a new Item and asks
 * FileSelector to confirm the import, or opens the folder by saving it as the current folder and
 * rebuilding the list. In debug mode folder rows show an Add button whose Folder_Add imports every
 * mp3 beneath the folder and rebuilds the song list.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FileSelectorItem : MonoBehaviour
{
    public Text title;

    string path;
    ITEM_TYPE type = ITEM_TYPE.FILE;
    public enum ITEM_TYPE
    {
        FILE,
        FOLDER
    }

    
    public void SetValues(string name, string path, ITEM_TYPE type)
    {
        title.text = name;
        this.type = type;
        this.path = path;

        if(Configuration.instance.isDebug && type == ITEM_TYPE.FOLDER)
        {
            transform.Find("Add").gameObject.SetActive(true);
        }
    }

    public void Item_Click()
    {
        SoundManager.instance.PlayGameButton();
        if (type == ITEM_TYPE.FILE)
        {
            FileSelector.instance.ImportConfirm(new Item(path, title.text, 120, 0, 0, SONGTYPE.OPEN.ToString(), 0));
        }
        else
        {
            FileSelector.instance.SetCurrentFolder(path);
            FileSelector.instance.BuildList();
        }
    }

    public void Folder_Add()
    {
        SongList.instance.ClearAllItems();
        ScanDirectories(path);
        SongList.instance.BuidListNew();
        FileSelector.instance.Close();
    }

	/// <summary>
	/// Depth-first: the folder's mp3 files are added before its readable subfolders are scanned,
	/// with the file name as the title.
	/// </summary>
	public void ScanDirectories(string dirPath)
	{
		DirectoryInfo dirinfo = new DirectoryInfo (dirPath);
		FileInfo[] files = dirinfo.GetFiles();
		for (int j = 0; j < files.Length; j++) 
		{
			string[] split = files [j].Name.Split('.');
			string extention = split [split.Length - 1];
			if (extention.ToLower () == "mp3") 
			{
				Item mySong = new Item(files[j].FullName, files[j].Name, 120, 0, 0, SONGTYPE.OPEN.ToString(), 0);
                RemoteFilesData.instance.AddSongLocal(mySong);
			}
		}

		DirectoryInfo[] subDirs = dirinfo.GetDirectories ();
		for (int j = 0; j < subDirs.Length; j++) 
		{
			if (Util.CanReadDirectory(subDirs[j].FullName))
				ScanDirectories (subDirs [j].FullName);
		}
	}
}
