/*
 * Sets Json.NET's default serializer settings and references generic collection types over common
 * primitive types, so those constructed types stay available at runtime.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitJsonNetSettingsCommand : ICommand
    {
        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init json.net");
            
            InitJsonNet();
            AvoidCodeStrippingForTypes();
        }

        private static void InitJsonNet()
        {
            // Every JsonConvert call without its own settings uses the invariant culture for
            // numbers and dates. It also ignores members that hold their default value.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Culture = CultureInfo.InvariantCulture,
                DefaultValueHandling = DefaultValueHandling.Ignore
            };
        }

        // https://github.com/JamesNK/Newtonsoft.Json/issues/102#issuecomment-58931575
        private void AvoidCodeStrippingForTypes()
        {
            // This covers ten element types; collections of any other element type get no
            // reference here.
            AvoidCodeStrippingForType<bool>();
            AvoidCodeStrippingForType<byte>();
            AvoidCodeStrippingForType<short>();
            AvoidCodeStrippingForType<uint>();
            AvoidCodeStrippingForType<int>();
            AvoidCodeStrippingForType<long>();
            AvoidCodeStrippingForType<double>();
            AvoidCodeStrippingForType<float>();
            AvoidCodeStrippingForType<char>();
            AvoidCodeStrippingForType<string>();
        }

        private void AvoidCodeStrippingForType<T>()
        {
            // The instances are thrown away at once, because only the type references matter. They
            // keep these constructed generic types from being stripped, so Json.NET can create
            // them when deserialising.
            new List<T>();
            new Queue<T>();
            new HashSet<T>();
            new Stack<T>();
            new SortedSet<T>();
        }
    }
}
