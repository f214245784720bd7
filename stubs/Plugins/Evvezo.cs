// Stands in for the Evvezo MIDI note generator (Evvezo.Data) and the Amanotes content tool (Evvezo.ContentTool).
// NoteGeneration reads the MIDI with NAudio.Midi. The content tool's server is a JSON file named by the
// environment variable PROGRAM_CONTENT_LIST: an array of
// {"songName": .., "singer": .., "urlSong": .., "urlContent": .., "lastUpdated": ..}, served in the file's order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using NAudio.Midi;
using UnityEngine;

namespace Evvezo.Data
{
    public enum Difficulty
    {
        Medium
    }

    [Serializable]
    public class NoteData
    {
        public float timeAppear;    // seconds from the start of the song
        public int nodeID;          // the MIDI note number
    }

    public static class NoteGeneration
    {
        // One note per note start of every track, in time order (every difficulty keeps them all).
        public static void LoadFileContent(byte[] content, Difficulty difficulty, Action<List<NoteData>> onSuccess, Action<string> onError)
        {
            MidiFile midi;
            try
            {
                midi = new MidiFile(new MemoryStream(content), false);
            }
            catch (Exception ex)
            {
                onError(ex.Message);
                return;
            }
            var tempos = new List<TempoEvent>();
            var starts = new List<NoteOnEvent>();
            for (int track = 0; track < midi.Tracks; track++)
            {
                foreach (MidiEvent e in midi.Events[track])
                {
                    if (e is TempoEvent)
                        tempos.Add((TempoEvent)e);
                    else if (MidiEvent.IsNoteOn(e))
                        starts.Add((NoteOnEvent)e);
                }
            }
            tempos = tempos.OrderBy(t => t.AbsoluteTime).ToList();
            double ticksPerQuarter = midi.DeltaTicksPerQuarterNote;
            var notes = new List<NoteData>();
            foreach (NoteOnEvent n in starts.OrderBy(n => n.AbsoluteTime))
            {
                // 120 BPM until the first tempo event
                double seconds = 0, microsPerQuarter = 500000;
                long tick = 0;
                foreach (TempoEvent t in tempos)
                {
                    if (t.AbsoluteTime > n.AbsoluteTime)
                        break;
                    seconds += (t.AbsoluteTime - tick) * microsPerQuarter / ticksPerQuarter / 1e6;
                    tick = t.AbsoluteTime;
                    microsPerQuarter = t.MicrosecondsPerQuarterNote;
                }
                seconds += (n.AbsoluteTime - tick) * microsPerQuarter / ticksPerQuarter / 1e6;
                notes.Add(new NoteData { timeAppear = (float)seconds, nodeID = n.NoteNumber });
            }
            onSuccess(notes);
        }
    }
}

namespace Evvezo.ContentTool
{
    public enum AmaContentResultCode
    {
        SUCCESS,
        NO_CONTENT_LIST,
        INVALID_CONTENT_LIST
    }

    public enum AmaContentSortingType
    {
        GPLAY
    }

    public class AmaContentLinkData
    {
        public string songName;
        public string singer;
        public string urlSong;
        public string urlContent;
        public string lastUpdated;
    }

    public class AmaContentResult
    {
        public AmaContentResultCode resultCode;
        public List<AmaContentLinkData> linkData = new List<AmaContentLinkData>();
        public string info;
    }

    public static class AmaContentTool
    {
        static string key;
        static AmaContentSortingType sortingType;

        public static void InitKey(string key)
        {
            AmaContentTool.key = key;
        }

        public static void InitSortingType(AmaContentSortingType type)
        {
            sortingType = type;
        }

        public static void LoadDataWithContentFiles(Action<AmaContentResult> callback)
        {
            var res = new AmaContentResult();
            string path = Environment.GetEnvironmentVariable("PROGRAM_CONTENT_LIST");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                res.resultCode = AmaContentResultCode.NO_CONTENT_LIST;
                res.info = string.IsNullOrEmpty(path) ? "PROGRAM_CONTENT_LIST is not set" : "no content list at " + path;
            }
            else
            {
                try
                {
                    res.linkData = JsonSerializer.Deserialize<List<AmaContentLinkData>>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
                    res.resultCode = AmaContentResultCode.SUCCESS;
                }
                catch (Exception ex)
                {
                    res.resultCode = AmaContentResultCode.INVALID_CONTENT_LIST;
                    res.info = ex.Message;
                }
            }
            Debug.Log("AmaContentTool (key " + key + ", " + sortingType + "): " + res.resultCode + " " + (res.resultCode == AmaContentResultCode.SUCCESS ? res.linkData.Count + " songs" : res.info));
            callback(res);
        }
    }
}
