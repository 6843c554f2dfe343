/*
 * Shows a player's synced name above them: the server sets it from the connection's authentication
 * data, and each client's hook writes changes into a child TextMeshPro.
 */
using UnityEngine;
using Mirror;
using TMPro;

public class PlayerName : NetworkBehaviour
{
    [SyncVar(hook =nameof(OnChangeName))]
    public string playerName;

    TextMeshPro nameMesh;
    void Awake()
    {
        nameMesh = GetComponentInChildren<TextMeshPro>();
    }

    public override void OnStartServer()
    {
        // Objects with no owning client connection keep their default name.
        if (netIdentity.connectionToClient != null)
            playerName = (string)netIdentity.connectionToClient.authenticationData;
    }

    void OnChangeName(string newName)
    {
        nameMesh.SetText(newName);
    }
}
