using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// One row of a config table (Resources/gcs/&lt;Name&gt;.bytes). A table is a protobuf
/// List&lt;DataConfig&gt;: the root list is repeated field 1 of row messages, and each row keeps its
/// cells as strings in field 1. The parsers read the cells in order and parse the numbers
/// themselves.
/// </summary>
[ProtoContract]
public class DataConfig
{
    [ProtoMember(1)]
    public List<string> data;
}
