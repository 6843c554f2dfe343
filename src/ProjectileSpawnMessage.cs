/*
 * Sends the spawn state of a projectile across the network: its id, position, rotation, velocity,
 * a receiver flag and its time alive.
 */
using Mirror;
using UnityEngine;

public class ProjectileSpawnMessage : MessageBase
{
    public System.Guid projGUID;
    public Vector2 position, velocity;
    public float rotation, timeAlive;
    public bool isRecievers;
    public ProjectileSpawnMessage() { }

    public override void Serialize(NetworkWriter writer)
    {
        base.Serialize(writer);
        writer.WriteGuid(projGUID);
        writer.WriteVector2(position);
        writer.WriteSingle(rotation);
        writer.WriteVector2(velocity);
        writer.WriteBoolean(isRecievers);
        writer.WriteSingle(timeAlive);
    }

    public override void Deserialize(NetworkReader reader)
    {
        base.Deserialize(reader);
        // This must match Serialize's order, with rotation before velocity; changing only one
        // method would corrupt every field that follows.
        projGUID = reader.ReadGuid();
        position = reader.ReadVector2();
        rotation = reader.ReadSingle();
        velocity = reader.ReadVector2();
        isRecievers = reader.ReadBoolean();
        timeAlive = reader.ReadSingle();
    }
}
