/*
 * Carries a batch of person edits for one server. Each AssaEditPersonInfo pairs an AssaPerson with
 * an action for the person, plus a separate action and bytes for the picture.
 * AssaEditPersonnelInfo groups these entries under a ServerId.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AssaEditPersonInfo
    {
        public AssaEditPersonInfo()
        {
        }

        /// <summary>
        /// The picture arguments are optional, so a person-only edit gets PictureAction None and a
        /// null Picture.
        /// </summary>
        public AssaEditPersonInfo(Action personAction, AssaPerson person, Action pictureAction = Action.None, byte[] picture = null)
        {
            PersonAction = personAction;
            Person = person;
            PictureAction = pictureAction;
            Picture = picture;
        }

        public enum Action
        {
            None,
            Add,
            Remove,
            Update,
            /// <summary>
            /// Edit is an alias with the same value as Update, 3, so the two compare equal.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore] Edit = Update
        }

        public AssaPerson Person { get; set; }

        public byte[] Picture { get; set; }

        public Action PersonAction { get; set; }

        public Action PictureAction { get; set; }
    }


    [System.Serializable]
    public class AssaEditPersonnelInfo
    {
        public AssaEditPersonnelInfo()
        {
        }

        public AssaEditPersonnelInfo(long serverId, List<AssaEditPersonInfo> editInfos)
        {
            ServerId = serverId;
            EditInfos = editInfos;
        }

        public long ServerId { get; set; }

        public List<AssaEditPersonInfo> EditInfos { get; set; }
    }
}
