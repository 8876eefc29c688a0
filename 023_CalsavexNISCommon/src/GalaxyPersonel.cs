/*
 * Holds one user record of a Galaxy panel, keyed by its number and the owning board's deviceId,
 * with access settings kept as plain serializable properties. The code property stores the secret
 * in encrypted form for serialization, while Password converts it through SimpleEncryptor. Setting
 * hasRfSet to true registers or renames a matching GalaxyRfPilot in the shared AppObjects
 * registry. CompareTo returns 0 only for matching records and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Seldelor.Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyPersonel : Person, IComparable
    {
        public int number { get; set; }
        public byte level { get; set; }
        public byte schedule { get; set; }
        public byte tempCode { get; set; }
        public byte groupA { get; set; }
        public byte groupB { get; set; }
        public byte groupC { get; set; }
        public byte groupD { get; set; }
        public long cardNumber { get; set;}
        public byte maxKeypad { get; set;}
        public byte template { get; set; }
        public string code { get; set; }
        [XmlIgnore]
        public string Password
        {
            get
            {
                // Password is excluded from XML, so only the encrypted code is written out.
                // Reading it while code is null returns null without calling the decryptor.
                return (code!= null) ? SimpleEncryptor.DecryptFromString(code) : null;
            }
            set
            {
                code = SimpleEncryptor.EncryptToString(value);
            }
        }
        public byte maxFunction { get; set; }
        public bool duress { get; set; }
        public bool menuChoice { get; set; }
        public bool dual { get; set; }
        public bool groupChoice { get; set; }
        public bool dualFocus { get; set; }
        public bool dualAccess { get; set;}
        /// <summary>
        /// Setting true creates or renames the user's RF pilot only when deviceId already resolves
        /// to a Galaxy, so deviceId must be set first. Setting false just clears the flag and
        /// leaves any existing pilot in the registry.
        /// </summary>
        public bool hasRfSet
        {
            set
            {
                if (value && SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(deviceId) is Galaxy)
                {
                    AddRfAppObject();
                }
                
                hasRfSetUp = value;
            }
            get
            {
                return hasRfSetUp;
            }
        }

        private bool hasRfSetUp = false;
       
        [XmlIgnore]
        public bool IsNormalUser { get; set; }

        public long deviceId { get; set;}

       

        public GalaxyPersonel():base()
        {}

        /// <summary>
        /// Takes a fresh Id from Kernel.GetNewId; the parameterless constructor leaves Id to the
        /// base class or to deserialization.
        /// </summary>
        public GalaxyPersonel(long deviceId, int number): base()
        {
            this.Id = Kernel.GetNewId();
            this.deviceId = deviceId;
            this.number = number;
        }

        /// <summary>
        /// Searches for an existing pilot with the same ParentId and UserID as the candidate built
        /// from deviceId and number. If one is found, only its Name is updated, for example after
        /// the user is renamed. Otherwise the candidate is registered and the registry is saved on
        /// a background task that is not awaited, so this method returns before the save finishes.
        /// </summary>
        private void AddRfAppObject()
        {
            GalaxyRfPilot rfApp = new GalaxyRfPilot(Translation.dictionary.Instance["Rf pilot of user"] + " " + Name + " " + number.ToString(), deviceId, 1, number);
            List<AppObject> all = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.Where(x => x is GalaxyRfPilot).ToList();
            bool mustAdd = true;
            foreach (AppObject item in all)
            {
                if((item as GalaxyRfPilot).ParentId == rfApp.ParentId && (item as GalaxyRfPilot).UserID == rfApp.UserID)
                {
                    if ((item as GalaxyRfPilot).Name != rfApp.Name)
                    {
                        (item as GalaxyRfPilot).Name = rfApp.Name;
                    }
                    mustAdd = false;
                    break;
                }
            }
            if (mustAdd)
            {
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.AddAppObject(rfApp);
                Task.Run(() => SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Save());
            }
        }

        /// <summary>
        /// Returns 0 only when obj is a GalaxyPersonel whose every listed field matches, including
        /// the encrypted code and hasRfSet. Any difference, a null argument or another type gives
        /// 1. Id and deviceId are not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            if(obj is GalaxyPersonel)
            {
                GalaxyPersonel user = obj as GalaxyPersonel;

                if(this.number == user.number && 
                    this.level == user.level && 
                    this.Name == user.Name &&
                    this.schedule == user.schedule &&
                    this.tempCode == user.tempCode &&
                    this.groupA == user.groupA &&
                    this.groupB == user.groupB &&
                    this.groupC == user.groupC &&
                    this.groupD == user.groupD &&
                    this.cardNumber == user.cardNumber &&
                    this.maxKeypad == user.maxKeypad &&
                    this.template == user.template &&
                    this.code == user.code &&
                    this.maxFunction == user.maxFunction &&
                    this.duress == user.duress &&
                    this.menuChoice == user.menuChoice &&
                    this.dual == user.dual &&
                    this.groupChoice == user.groupChoice &&
                    this.dualFocus == user.dualFocus &&
                    this.dualAccess == user.dualAccess &&
                    this.hasRfSet == user.hasRfSet
                    )
                {
                    return 0;
                }
            }
            return 1;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
