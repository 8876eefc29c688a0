/*
 * Names the languages as short codes, plus a final Others member.
 */
namespace Translation
{
    public enum LanguageName
    {
        pl, en, ru, tr, ro, de, pt, hu, il,
        ar,
        /// <summary>
        /// Others has value 10, after the ten codes, which count up from 0.
        /// </summary>
        Others
    }
}
