/*
 * Reads and writes a binary index of files: a 4-character header, a 16-bit version, a 16-bit entry
 * count, then each FileInfo in order. Deserialize returns false instead of throwing on a short
 * stream, a wrong header or a read error. It appends to FileInfos without clearing the list first.
 */
using System;
using System.Collections.Generic;
using System.IO;



public class FileIndex
{
    public short Version;
    public List<FileInfo> FileInfos = new List<FileInfo>();

    public void Serialize(BinaryWriter bw)
    {
        char[] headCode = new char[] { 'S', 'A', 'R', '1' };
        bw.Write(headCode);
        bw.Write(this.Version);

        // The count is written as a short, so the format holds at most 32767 entries.
        short count = (short)FileInfos.Count;
        bw.Write(count);
        for (int i = 0; i < count; i++)
        {
            FileInfos[i].Serialize(bw);
        }
    }

    public bool Deserialize(BinaryReader br)
    {
        // 8 bytes (magic, version, count: an empty index) is the smallest size accepted before any read.
        if (br.BaseStream.Length < 8)
            return false;
        try
        {
            byte[] headBytes = br.ReadBytes(4);
            if (headBytes[0] != 'S' || headBytes[1] != 'A' || headBytes[2] != 'R')
                return false;

            this.Version = br.ReadInt16();
            short count = br.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                FileInfo item = new FileInfo();
                item.Deserialize(br);
                FileInfos.Add(item);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
