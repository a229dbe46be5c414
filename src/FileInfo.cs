/*
 * Describes one file in the index: its path, size, hashes, state, and the index version it changed
 * in. Serialize and Deserialize must keep the same field order, with State and UpdateType each
 * stored as one byte. The MD5 fields are not part of the binary record. NeedUpdate counts removed
 * files, while NeedDownload leaves them out.
 */
using System.IO;

public class FileInfo
{
    /// <summary>
    /// 文件路经，不包括文件扩展名
    /// </summary>
    public string Path;
    /// <summary>
    /// 文件大小
    /// </summary>
    public int Size;
    /// <summary>
    /// 文件MD5值，十六进制字符编码
    /// </summary>
    public string MD5;
    public byte[] MD5Hash;
    /// <summary>
    /// 文件状态 0为文件未修改，1为新文件，2为旧文件，3为被删除了的文件
    /// </summary>
    public FileState State;

    public UpdateType UpdateType;
    /// <summary>
    /// 每一次Index信息更新版本都会加1
    /// </summary>
    public short Version;

    public void Serialize(BinaryWriter bw)
    {
        bw.Write(Path);
        bw.Write(Size);
        bw.Write((byte)State);
        bw.Write((byte)UpdateType);
        bw.Write(Version);
    }

    public void Deserialize(BinaryReader br)
    {
        Path = br.ReadString();
        Size = br.ReadInt32();
        State = (FileState)br.ReadByte();
        UpdateType = (UpdateType)br.ReadByte();
        Version = br.ReadInt16();
    }

    public bool NeedUpdate()
    {
        return this.State == FileState.New || this.State == FileState.Old || this.State == FileState.Removed;
    }

    public bool NeedDownload()
    {
        return this.State == FileState.New || this.State == FileState.Old;
    }
}
