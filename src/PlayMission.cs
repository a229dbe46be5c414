/*
 * Protobuf-serializable progress record for one mission; member numbers 1 to 6 set the wire
 * layout, so changing them stops earlier serialized data from mapping back to the same fields.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class PlayMission {
    [ProtoMember(1)]
    public int MissionId;
    [ProtoMember(2)]
    public int MissionNumber;
    [ProtoMember(3)]
    public string MissionStartTime;
    [ProtoMember(4)]
    public string MissionEndTime;
    [ProtoMember(5)]
    public bool MissionHasAquireReward;
    [ProtoMember(6)]
    public bool MissionHasReceive;

    public PlayMission()
    {

    }
}
