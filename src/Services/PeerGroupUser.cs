/*
 * A peer-group friend built from a fixed id, name and picture URL. The id goes into the inherited
 * serialized field, so GetSocialId returns the userId passed in.
 */
namespace Alsanor.Adv5.Services
{
    public class PeerGroupUser : RemoteSocialUser
    {
        private readonly string name;
        private readonly string pictureUrl;

        public PeerGroupUser (string userId, string name, string pictureUrl)
        {
            this.id = userId;
            this.name = name;
            this.pictureUrl = pictureUrl;
        }

        public override string GetName ()
        {
            return name;
        }

        public override string GetPictureUrl ()
        {
            return pictureUrl;
        }
    }
}
