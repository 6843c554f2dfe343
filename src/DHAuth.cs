/*
 * The network manager's authenticator. When a client connects, client and server make an elliptic
 * curve Diffie-Hellman exchange; the client sets HasDH once it holds the shared key. Register and
 * Authenticate send the credentials AES-encrypted with that key. The server keeps accounts in
 * MongoDB as a name with a salted password hash, answers with the result and, on a good login,
 * accepts the connection under the account name. After a registration or a failed login the client
 * ends the connection, so the next attempt starts a fresh exchange. The host's own connection is
 * accepted at once as "Host".
 */
using Mirror;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Events;

public class DHAuth : NetworkAuthenticator
{
    public class KeyMessage : MessageBase
    {
        public byte[] publicKey;

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
            writer.WriteBytesAndSize(publicKey);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
            publicKey = reader.ReadBytesAndSize();
        }
    }

    public class CredentialsMessage : MessageBase
    {
        public bool register;
        public byte[] iv, credentials;

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
            writer.WriteBoolean(register);
            writer.WriteBytesAndSize(iv);
            writer.WriteBytesAndSize(credentials);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
            register = reader.ReadBoolean();
            iv = reader.ReadBytesAndSize();
            credentials = reader.ReadBytesAndSize();
        }
    }

    public class ResultMessage : MessageBase
    {
        public bool register, success;
        public string reason;

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
            writer.WriteBoolean(register);
            writer.WriteBoolean(success);
            writer.WriteString(reason);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
            register = reader.ReadBoolean();
            success = reader.ReadBoolean();
            reason = reader.ReadString();
        }
    }

    private const string accountsCollection = "accounts";

    public bool HasDH;
    public UnityEvent<NetworkConnection> OnAccountCreatedSucessfully = new UnityEvent<NetworkConnection>();
    public UnityEvent<string> OnAccountCreationFailed = new UnityEvent<string>();
    public UnityEvent<string> OnLoginFailed = new UnityEvent<string>();

    // Server: the shared key of each connection that made the exchange.
    private Dictionary<NetworkConnection, byte[]> serverKeys = new Dictionary<NetworkConnection, byte[]>();
    // Client: its half of the exchange, then the shared key.
    private ECDiffieHellman clientDH;
    private byte[] clientKey;

    public override void OnStartServer()
    {
        NetworkServer.RegisterHandler<KeyMessage>(OnServerKey);
        NetworkServer.RegisterHandler<CredentialsMessage>(OnServerCredentials);
    }

    public override void OnStartClient()
    {
        HasDH = false;
        NetworkClient.RegisterHandler<KeyMessage>(OnClientKey);
        NetworkClient.RegisterHandler<ResultMessage>(OnClientResult);
    }

    public override void OnServerAuthenticate(NetworkConnection conn)
    {
        // A remote client starts the exchange itself, with its KeyMessage.
        if (conn == NetworkServer.localConnection)
        {
            conn.authenticationData = "Host";
            OnServerAuthenticated.Invoke(conn);
        }
    }

    public override void OnClientAuthenticate(NetworkConnection conn)
    {
        if (NetworkClient.isLocalClient)
        {
            OnClientAuthenticated.Invoke(conn);
            return;
        }
        clientDH = ECDiffieHellman.Create();
        conn.Send(new KeyMessage { publicKey = clientDH.PublicKey.ExportSubjectPublicKeyInfo() });
    }

    public void OnClientDisconnect(NetworkConnection conn)
    {
        serverKeys.Remove(conn);
    }

    public void Authenticate(string username, string password)
    {
        SendCredentials(false, username, password);
    }

    public void Register(string username, string password)
    {
        SendCredentials(true, username, password);
    }

    private void OnServerKey(NetworkConnection conn, KeyMessage message)
    {
        using ECDiffieHellman serverDH = ECDiffieHellman.Create();
        serverKeys[conn] = SharedKey(serverDH, message.publicKey);
        conn.Send(new KeyMessage { publicKey = serverDH.PublicKey.ExportSubjectPublicKeyInfo() });
    }

    private void OnClientKey(NetworkConnection conn, KeyMessage message)
    {
        clientKey = SharedKey(clientDH, message.publicKey);
        HasDH = true;
    }

    private static byte[] SharedKey(ECDiffieHellman own, byte[] otherPublicKey)
    {
        using ECDiffieHellman other = ECDiffieHellman.Create();
        other.ImportSubjectPublicKeyInfo(otherPublicKey, out _);
        return own.DeriveKeyFromHash(other.PublicKey, HashAlgorithmName.SHA256);
    }

    private void SendCredentials(bool register, string username, string password)
    {
        NetworkWriter writer = new NetworkWriter();
        writer.WriteString(username);
        writer.WriteString(password);
        using Aes aes = Aes.Create();
        aes.Key = clientKey;
        NetworkClient.Send(new CredentialsMessage { register = register, iv = aes.IV, credentials = aes.EncryptCbc(writer.ToArray(), aes.IV) });
    }

    private void OnServerCredentials(NetworkConnection conn, CredentialsMessage message)
    {
        using Aes aes = Aes.Create();
        aes.Key = serverKeys[conn];
        NetworkReader reader = new NetworkReader(aes.DecryptCbc(message.credentials, message.iv));
        string username = reader.ReadString(), password = reader.ReadString();

        BsonDocument account = MongoDBConnector.Instance.FindDocument<BsonDocument>(accountsCollection, new BsonDocument("name", username));
        string reason = message.register ? CreateAccount(account, username, password) : CheckPassword(account, password);
        conn.Send(new ResultMessage { register = message.register, success = reason == null, reason = reason });
        if (reason == null && !message.register)
        {
            conn.authenticationData = username;
            OnServerAuthenticated.Invoke(conn);
        }
    }

    private static string CreateAccount(BsonDocument account, string username, string password)
    {
        if (account != null)
        {
            return "Username already taken";
        }
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        MongoDBConnector.Instance.Db.GetCollection<BsonDocument>(accountsCollection).InsertOne(
            new BsonDocument { { "name", username }, { "salt", salt }, { "hash", Hash(password, salt) } });
        return null;
    }

    private static string CheckPassword(BsonDocument account, string password)
    {
        if (account == null)
        {
            return "Account not found";
        }
        byte[] hash = Hash(password, account["salt"].AsByteArray);
        return CryptographicOperations.FixedTimeEquals(hash, account["hash"].AsByteArray) ? null : "Wrong password";
    }

    private static byte[] Hash(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32);
    }

    private void OnClientResult(NetworkConnection conn, ResultMessage message)
    {
        if (message.success && !message.register)
        {
            OnClientAuthenticated.Invoke(conn);
            return;
        }
        if (message.success)
        {
            OnAccountCreatedSucessfully.Invoke(conn);
        }
        else if (message.register)
        {
            OnAccountCreationFailed.Invoke(message.reason);
        }
        else
        {
            OnLoginFailed.Invoke(message.reason);
        }
        conn.Disconnect();
    }
}
