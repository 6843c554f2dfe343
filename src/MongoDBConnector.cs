/*
 * Gives the game one shared connection to the document database through a lazily created
 * singleton. It offers typed helpers that look up one or many documents in a named collection, by
 * a raw BSON filter, a LINQ predicate or no filter at all. Every helper opens the collection for T
 * and runs the query synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Driver;
using UnityEngine;

public class MongoDBConnector
{
    private const string MONGO_URI = "mongodb://127.0.0.1:27017/";
    private const string MONGO_DB = "mmodatabase";

    /// <summary>
    /// Lazy defers connecting until the first Instance access and builds the connector only once,
    /// even when several threads ask.
    /// </summary>
    private static readonly Lazy<MongoDBConnector> lazy = new Lazy<MongoDBConnector>(() => { return new MongoDBConnector(); });
    public static MongoDBConnector Instance { get { return lazy.Value; } }

    private MongoClient client;
    private IMongoDatabase db;

    public IMongoDatabase Db { get => db; set => db = value; }

    private MongoDBConnector()
    {
        client = new MongoClient(MONGO_URI);
        db = client.GetDatabase(MONGO_DB);
    }

    public T FindDocument<T>(string collectionName, BsonDocument filter)
    {
        var collection = db.GetCollection<T>(collectionName);
        // FirstOrDefault gives default(T), which is null for classes, when nothing matches.
        return collection.Find(filter).FirstOrDefault();
    }

    public T FindDocument<T>(string collectionName)
    {
        var collection = db.GetCollection<T>(collectionName);
        // An empty filter matches every document, so this returns whichever one the server yields
        // first.
        return collection.Find(new BsonDocument()).FirstOrDefault();
    }
    public T FindDocument<T>(string collectionName, Expression<Func<T, bool>> expression)
    {
        var collection = db.GetCollection<T>(collectionName);
        return collection.Find(expression).FirstOrDefault();
    }

    public List<T> FindDocuments<T>(string collectionName, BsonDocument filter)
    {
        var collection = db.GetCollection<T>(collectionName);
        return collection.Find(filter).ToList();
    }

    public List<T> FindDocuments<T>(string collectionName)
    {

        var collection = db.GetCollection<T>(collectionName);
        return collection.Find(new BsonDocument()).ToList();
    }

    public List<T> FindDocuments<T>(string collectionName, Expression<Func<T, bool>> expr)
    {
        var collection = db.GetCollection<T>(collectionName);
        return collection.Find(expr).ToList();
    }
}
