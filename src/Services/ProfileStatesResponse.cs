/*
 * JsonUtility model for the batch profile response. The field names match the JSON keys, so the
 * expected shape is an object whose profile array holds entries with user_id, fb_id and a profil
 * object, whose data field is a ProfileState. The properties expose these under readable names.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    [Serializable]
    public class ProfileStatesResponse {
        [SerializeField]
        Profile[] profile;

        public Profile[] Profiles {
            get { return profile; }
        }

        [Serializable]
        public class Profile
        {
            [SerializeField]
            string user_id;
            
            [SerializeField]
            string fb_id;
            
            [SerializeField]
            ProfileData profil;
            
            public string SbsUserId {
                get { return user_id; }
            }

            public string FacebookId {
                get { return fb_id; }
            }

            public ProfileState ProfileState {
                get { return profil.data; }
            }
            
            [Serializable]
            class ProfileData
            {
                [SerializeField]
                public ProfileState data;
            }
        }        
    }    
}
