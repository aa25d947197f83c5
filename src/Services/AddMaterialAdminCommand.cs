/*
 * Adds a material to the player's inventory. Other commands fill their own fields from the
 * argument, but here the whole argument object is read as one RequiredMaterialConfig.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Services
{
    /// <summary>
    /// Admin Tool Command
    /// </summary>
    public class AddMaterialAdminCommand : AdminToolCommand
    {
        [Core.JsonIgnoreSerialization]
        public RequiredMaterialConfig MaterialConfig;

        [Inject]
        [JsonIgnore]
        public MaterialStateService MaterialService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);
            MaterialService.Add(MaterialConfig);
        }

        /// <summary>
        /// Deserializes JSON arguments to object.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        public override void DeserializeArguments(Newtonsoft.Json.Linq.JToken arguments)
        {
            // Replaces the base PopulateObject behaviour, so none of this command's fields are
            // filled from the argument. A null or malformed argument throws here, and the loading
            // service catches that.
            MaterialConfig = JsonConvert.DeserializeObject<RequiredMaterialConfig>(arguments.ToString());
        }
    }
}
