// Stand-in for the Bmob SDK and its server. The game logs in, signs up and checks an activation code
// there: that is a licence check, so this stand-in always refuses. Every request calls back with a
// BmobException and no data; no setting, key or call makes it accept.
using System;
using System.Collections.Generic;
using cn.bmob.exception;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.tools;
using UnityEngine;

namespace cn.bmob.api
{
    public delegate void BmobCallback<T>(T response, BmobException exception);

    public class BmobUnity : MonoBehaviour
    {
        /// <summary>The one answer of this server.</summary>
        private static void Refuse<T>(string request, BmobCallback<T> callback)
        {
            if (BmobDebug.level == BmobDebug.Level.TRACE) Debug.Log("Bmob " + request + ": refused");
            // Every request here calls back at once, inside the call that made it, with no data
            // and a BmobException, whatever the arguments. The Bmob SDK instead sends each request
            // to the Bmob server and calls back with that server's answer.
            callback(default(T), new BmobException("401 refused: " + request + " is not served here (licence and sign-in server stand-in)"));
        }

        public void Login<T>(string username, string password, BmobCallback<T> callback) where T : BmobUser { Refuse("login", callback); }

        public void Signup<T>(T user, BmobCallback<T> callback) where T : BmobUser { Refuse("signup", callback); }

        public void UpdateUser(string objectId, BmobUser user, string sessionToken, BmobCallback<UpdateCallbackData> callback) { Refuse("update user", callback); }

        public void Find<T>(string table, BmobQuery query, BmobCallback<QueryCallbackData<T>> callback) where T : BmobTable { Refuse("find in " + table, callback); }

        public void Update(string table, string objectId, BmobTable data, BmobCallback<UpdateCallbackData> callback) { Refuse("update in " + table, callback); }

        public void Timestamp(BmobCallback<TimeStampCallbackData> callback) { Refuse("timestamp", callback); }
    }
}

namespace cn.bmob.exception
{
    public class BmobException : Exception
    {
        public BmobException(string message) : base(message) { }
    }
}

namespace cn.bmob.io
{
    public struct BmobInt
    {
        private readonly int value;

        public BmobInt(int value) { this.value = value; }

        public int Get() { return value; }

        public static implicit operator BmobInt(int value) { return new BmobInt(value); }
    }

    public struct BmobDate
    {
        private readonly DateTime value;

        public BmobDate(DateTime value) { this.value = value; }

        public DateTime Get() { return value; }

        public static implicit operator BmobDate(DateTime value) { return new BmobDate(value); }
    }

    /// <summary>The fields of a row as the server sends them.</summary>
    public class BmobInput
    {
        private readonly Dictionary<string, object> fields;

        public BmobInput(Dictionary<string, object> fields) { this.fields = fields; }

        private object Get(string name) { object v; return fields.TryGetValue(name, out v) ? v : null; }

        public BmobInt getInt(string name) { return Convert.ToInt32(Get(name) ?? 0); }

        public string getString(string name) { return (string)Get(name); }

        public BmobDate getDate(string name) { return (DateTime)(Get(name) ?? default(DateTime)); }
    }

    /// <summary>The fields of a row as they go to the server.</summary>
    public class BmobOutput
    {
        public readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public void Put<T>(string name, T value) { fields[name] = value; }
    }

    public abstract class BmobTable
    {
        public string objectId { get; set; }

        public virtual string table { get { return GetType().Name; } }

        public virtual void readFields(BmobInput input) { objectId = input.getString("objectId"); }

        public virtual void write(BmobOutput output, bool all) { if (all) output.Put("objectId", objectId); }
    }

    public class BmobUser : BmobTable
    {
        public string username { get; set; }

        public string password { get; set; }

        public string sessionToken { get; set; }

        public override string table { get { return "_User"; } }

        public override void readFields(BmobInput input)
        {
            base.readFields(input);
            username = input.getString("username");
            sessionToken = input.getString("sessionToken");
        }

        public override void write(BmobOutput output, bool all)
        {
            base.write(output, all);
            output.Put("username", username);
            output.Put("password", password);
        }
    }

    /// <summary>Conditions of a query, as the server would read them.</summary>
    public class BmobQuery
    {
        public readonly Dictionary<string, object> where = new Dictionary<string, object>();

        public BmobQuery WhereEqualTo(string column, object value) { where[column] = value; return this; }

        public BmobQuery WhereLessThanOrEqualTo(string column, object value) { where[column] = new Dictionary<string, object> { { "$lte", value } }; return this; }
    }
}

namespace cn.bmob.response
{
    public class QueryCallbackData<T>
    {
        public List<T> results;
    }

    public class UpdateCallbackData
    {
        public string updatedAt;
    }

    public class TimeStampCallbackData
    {
        public string datetime;
    }
}

namespace cn.bmob.tools
{
    public static class BmobDebug
    {
        public enum Level
        {
            TRACE,
            DEBUG,
            INFO,
            WARN,
            ERROR,
        }

        public static Level level = Level.INFO;
    }
}

namespace cn.bmob.http
{
    /// <summary>The SDK's transport; the game only imports the namespace.</summary>
    internal static class BmobHttp
    {
    }
}

namespace cn.bmob.json
{
    /// <summary>The SDK's JSON helpers; the game only imports the namespace.</summary>
    internal static class BmobJson
    {
    }
}
