/*
 * Reads admin commands for the signed-in user from the key-value bucket named "command" and turns
 * each JSON entry into a typed, injected AdminToolCommand; CompleteCommands later writes the list
 * back with completion times. Entry names are matched against commandMap. Entries that cannot be
 * mapped or that fail to deserialize become NullAdminToolCommand, so they stay in the list but
 * fail when executed. Both public methods return enumerators for the caller to drive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Coroutines;
using static Alsanor.Services.SBS;
using Alsanor.Adv5.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.KeyValueStore;
using strange.extensions.injector.api;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    /// <summary>
    /// Admin tool service.
    /// 
    /// Add new commands to the command map.
    /// </summary>
    public class SBSAdminToolService : IAdminToolService
    {
        [Inject]
        public IInjector Injector { get; set; }
        [Inject]
        public IScheduler Scheduler { get; set; }

        /// <summary>
        /// Keys are the "name" values of the stored entries. A name missing from this map turns the
        /// entry into a NullAdminToolCommand.
        /// </summary>
        private Dictionary<string, Type> commandMap = new Dictionary<string, Type>()
        {
            { "AddCurrency", typeof(AddCurrencyAdminCommand) },
            { "AddEnergy", typeof(AddEnergyAdminCommand) },
            { "AddMaterial", typeof(AddMaterialAdminCommand) },
            { "UnlockScene", typeof(UnlockSceneAdminCommand) },
            { "AppendLogging", typeof(AppendLoggingAdminCommand) },
            { "AddStarbox", typeof(AddStarboxAdminCommand) },
            { "AddCharacterCards", typeof(AddCharacterCardsCommand) },
            { "UpdateScene", typeof(UpdateSceneAdminCommand) },
            { "AddLandmarkBars", typeof(AddLandmarkBarsCommand) },
            { "ClearAssetBundleCache", typeof(ClearAssetBundleCacheAdminCommand) },
            { "AddStoreProduct", typeof(AddStoreProductAdminCommand) },
            { "ForceABGroups", typeof(ForceABGroupsAdminCommand) },
            { "RevertABGroups", typeof(RevertABGroupsAdminCommand) },
        };

        const string CommandBucket = "command";
        const int FormatVersion = 1;


        public IEnumerator<List<AdminToolCommand>> LoadCommands()
        {            
            // The Catch handler maps any error from reading or building the commands to an empty
            // list. A failed load therefore looks the same as having no commands.
            return LoadFromKeyValueStore().
                ContinueWith(sbsReadResult => CreateCommands(sbsReadResult)).
                Catch(exception => new List<AdminToolCommand>());
        }

        public IEnumerator CompleteCommands(List<AdminToolCommand> commands)
        {
            foreach (AdminToolCommand command in commands)
            {
                // Each command is stamped with the scheduler's current UTC time before the list is
                // serialized.
                command.CompletedAt = Scheduler.UtcNow;
            }

            // The list is serialized with JsonPropertiesResolver and tagged with FormatVersion.
            // HandleMergeConflict is passed as the conflict handler.
            return KeyValueStore.WriteJsonToBucket(CommandBucket, JsonConvert.SerializeObject(commands, new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new JsonPropertiesResolver() }), FormatVersion, HandleMergeConflict);
        }

        private IEnumerator<SbsReadResult> LoadFromKeyValueStore()
        {
            return KeyValueStore.ReadFromBucket(CommandBucket, Authentication.GetUserContext().user_id, 10);
        }

        private List<AdminToolCommand> CreateCommands(SbsReadResult result)
        {
            List<AdminToolCommand> commandList = new List<AdminToolCommand>();
            if (!result.IsEmpty())
            {
                // The stored data is expected to be a JSON array whose elements are command
                // objects.
                Newtonsoft.Json.Linq.JToken jsonList = Newtonsoft.Json.Linq.JToken.Parse(result.Data.Data);
                foreach (Newtonsoft.Json.Linq.JToken token in jsonList)
                {
                    AdminToolCommand command = null;
                    // A missing name casts to null, so that entry is skipped and left out of the
                    // returned list.
                    string commandName = (string)token["name"];

                    if (string.IsNullOrEmpty(commandName))
                        continue;

                    try
                    {
                        Type commandType;
                        if (commandMap.TryGetValue(commandName, out commandType))
                        {
                            // ToObject fills the shared fields, such as name, uuid and the raw
                            // argument. DeserializeArguments then fills the subclass's own fields.
                            command = token.ToObject(commandType) as AdminToolCommand;
                        }
                        
                        if (command != null)
                        {
                            command.DeserializeArguments(token["argument"]);
                            // Injection comes after deserialization, so the [Inject] services are
                            // set on the finished object.
                            Injector.Inject(command);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while building, filling or injecting replaces the entry with
                        // a NullAdminToolCommand built from the same token, which keeps its name
                        // and uuid.
                        command = token.ToObject<NullAdminToolCommand>();
                    }

                    // Reached for names that are not in commandMap, where no typed command was
                    // created.
                    if(command == null)
                        command = token.ToObject<NullAdminToolCommand>();
                    
                    commandList.Add(command);
                }
            }
            return commandList;
        }

        private ISbsData HandleMergeConflict(ISbsData myData, ISbsData serverData)
        {
            // Whenever this handler is called, the local data is discarded and the server's copy
            // is kept.
            return serverData;
        }
    }
}
