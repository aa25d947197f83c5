/*
 * Base for admin commands. JSON fills the shared fields, and DeserializeArguments fills the
 * subclass from the argument object. Execute then runs the subclass's DoExecute and records the
 * outcome in Success.
 */
using System;
using NLog;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;
using Object = UnityEngine.Object;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public abstract class AdminToolCommand : ICommand
    {
        [JsonProperty("success")]
        public bool Success;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("uuid")]
        public string Uuid;

        /// <summary>
        /// Holds DateTime.MinValue until a value is read from JSON or assigned when the command is
        /// completed.
        /// </summary>
        [JsonProperty("created_at")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime CreatedAt = DateTime.MinValue;

        [JsonProperty("completed_at")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime CompletedAt = DateTime.MinValue;

        [JsonProperty("argument")]
        public object Arguments;

        protected readonly Log Log = Log.Logger<AdminToolCommand>();

        protected AdminToolCommand()
        { }

        public void Execute()
        {
            // Any exception is logged as a warning and swallowed, so Execute itself does not
            // throw; Success reports the result instead.
            try
            {
                DoExecute();
                Success = true;
            }
            catch (Exception ex)
            {
                Log.Warn("failed to apply command {0}", ex.Message);
                Success = false;
            }
        }

        public virtual void DeserializeArguments(Newtonsoft.Json.Linq.JToken arguments)
        {
            // Copies the argument's keys onto this object's JSON-named fields. For example, an
            // argument of {"amount": 5} sets the subclass field marked "amount".
            JsonConvert.PopulateObject(arguments.ToString(), this);
        }

        protected abstract void DoExecute();
    }
}
