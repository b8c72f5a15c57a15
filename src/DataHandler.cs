/*
 * Static helpers that save an object as JSON text in a folder, read a struct back from a JSON
 * file, and list a folder's file names with the folder prefix and extension cut off.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Threading.Tasks;
using System;


public static class DataHandler
{
    public static Task WriteToJson(System.Object obj, string datapath, string dataname)
    {
        string writeData = JsonUtility.ToJson(obj);

        if (Directory.Exists(datapath) == false)
        {
            
            Directory.CreateDirectory(datapath);
            DirectoryInfo info = new DirectoryInfo(datapath);
            info.Attributes |= FileAttributes.ReadOnly | FileAttributes.Hidden;

        }
        // Creating and disposing first leaves an empty file for WriteAllText to fill. The write
        // finishes before the completed task is returned.
        File.Create(Path.Combine(datapath, dataname)).Dispose();
        File.WriteAllText(Path.Combine(datapath, dataname), writeData);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A missing file yields default(T) rather than an exception.
    /// </summary>
    public async static Task<T> LoadObjectFromJson<T>(string dataloc) where T : struct
    {
        // return if not exist
        if (File.Exists(dataloc) == false) return default;
        string readData = File.ReadAllText(dataloc);

        return JsonUtility.FromJson<T>(readData);
    }

    //returns filenames w/o extension, removes datalocation
    public static List<string> GetFileNamesFromLocation(string dataloc, string dataSuffix)
    {
        List<string> Names = new List<string>();
        Names.AddRange(Directory.GetFiles($"{dataloc}", dataSuffix));
        for (int i = 0; i < Names.Count; i++)
        {
            // Drops the folder path plus one separator. With suffix "*.json" (six chars), the next
            // cut starts five chars from the end and removes ".json".
            Names[i] = Names[i].Remove(0, dataloc.Length + 1);
            Names[i] = Names[i].Remove(Names[i].Length + 1 - dataSuffix.Length);
        }
        return Names;
    }
}
