/*
 * Sends the removal of a projectile across the network as an id, a hit point, a surface normal and
 * a hit audio type, with the enum written as a packed int. Deserialize must read the fields in
 * exactly the order Serialize writes them.
 */
using Mirror;
using System;
using UnityEngine;

public class ProjectileDestroyMessage : MessageBase
{
    public Guid id;
    public Vector2 hitPos, hitNormal;
    public Projectile.AudioType hitType;
    public ProjectileDestroyMessage() { }
    public override void Serialize(NetworkWriter writer)
    {
        base.Serialize(writer);
        writer.WriteGuid(id);
        writer.WriteVector2(hitPos);
        writer.WriteVector2(hitNormal);
        writer.WritePackedInt32((int)hitType);
    }

    public override void Deserialize(NetworkReader reader)
    {
        base.Deserialize(reader);
        id = reader.ReadGuid();
        hitPos = reader.ReadVector2();
        hitNormal = reader.ReadVector2();
        hitType = (Projectile.AudioType)reader.ReadPackedInt32();
    }
}
