using System;

namespace Calsavex.NIS.Common
{
    public class CDGDamageInfo
    {
        #region Properies

        /// <summary>
        /// CDG Central fuite, erreur/avarie, symptôme type d’erreur
        /// </summary>
        public CDGElemType ElemType { get; set; }

        /// <summary>
        /// Нарушение или описание нарушения
        /// </summary>
        public CDGDamageType Damage { get; set; }


        /// <summary>
        /// Описание нарушения после перевода или пользовательсое описание нарушения
        /// </summary>
        public string DamageDesc { get; set; }

        public int DamageValue { get; set; }

        #endregion

        /// <summary>
        /// When desc is null or empty, the text is looked up in the translation dictionary using
        /// the Damage enum's description.
        /// </summary>
        public CDGDamageInfo(CDGElemType elemType, int nb, CDGDamageType key, string desc = "")
        {
            DamageValue = nb;
            ElemType = elemType;
            Damage = key;
            if (!String.IsNullOrEmpty(desc))
            {
                DamageDesc = desc;
            }
            else
            {
                DamageDesc = Translation.dictionary.Instance[EnumHelper.Description(Damage)];
            }
        }
    }
}
