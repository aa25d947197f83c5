/*
 * Reads timestamps from the MetaState given to Init, so both accessors need Init to have run.
 */
namespace Alsanor.Adv5
{
    using System;
    using Core;
    using Services;

    public class MetaStateService
    {
        private MetaState meta;

        public MetaStateService()
        {
        }

        public void Init(MetaState meta)
        {
            this.meta = meta;
        }

        /// <summary>
        /// Converts LastModified with the ToUnixTimestamp extension, whereas the creation time is
        /// returned as a DateTime.
        /// </summary>
        public long LastModifiedTimestamp()
        {
            return meta.LastModified.ToUnixTimestamp();
        }

        public DateTime CreatedTimestamp()
        {
            return meta.UserCreated;
        }
    }
}
