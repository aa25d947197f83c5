// Stand-in for the Helpshift SDK (Helpshift.HelpshiftSdk, Helpshift.Campaigns.HelpshiftCampaigns): keeps what the
// game tells it (language, user, metadata, properties) and which screens were asked for (FAQs, one FAQ, a
// conversation), which are not shown, only logged; there are never unread messages.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static readonly HelpshiftSdk Instance = new HelpshiftSdk();

        public bool Installed { get; private set; }
        public string PushSenderId { get; private set; }
        public bool DelegatesRegistered { get; private set; }
        public string Language { get; private set; }
        public string UserIdentifier { get; private set; }
        public Dictionary<string, object> MetaData { get; private set; } = new Dictionary<string, object>();
        public List<string> Shown { get; } = new List<string>();

        public static HelpshiftSdk getInstance()
        {
            return Instance;
        }

        public void install()
        {
            Installed = true;
        }

        public void registerForPush(string senderId)
        {
            PushSenderId = senderId;
        }

        public void registerDelegates()
        {
            DelegatesRegistered = true;
        }

        public void setSDKLanguage(string language)
        {
            Language = language;
        }

        public void setUserIdentifier(string identifier)
        {
            UserIdentifier = identifier;
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            MetaData = metaData;
        }

        public void showFAQs()
        {
            Shown.Add("faqs");
            Debug.Log("Helpshift (stand-in): FAQs would be shown");
        }

        public void showSingleFAQ(string faqId)
        {
            Shown.Add("faq " + faqId);
            Debug.Log("Helpshift (stand-in): FAQ " + faqId + " would be shown");
        }

        public void showConversation()
        {
            Shown.Add("conversation");
            Debug.Log("Helpshift (stand-in): a conversation would be shown");
        }

        public int getNotificationCount(bool isAsync)
        {
            return 0;
        }
    }
}

namespace Helpshift.Campaigns
{
    public class HelpshiftCampaigns
    {
        private static readonly HelpshiftCampaigns Instance = new HelpshiftCampaigns();

        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public static HelpshiftCampaigns getInstance()
        {
            return Instance;
        }

        public void AddProperties(Dictionary<string, object> properties)
        {
            foreach (var pair in properties) Properties[pair.Key] = pair.Value;
        }
    }
}
