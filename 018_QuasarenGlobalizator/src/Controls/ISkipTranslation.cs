namespace Quasaren.Globalizator.Controls
{
    /// <summary>
    /// Marks a control whose text (and whose children's texts) Globalizator.TranslateControls
    /// leaves as they are.
    /// </summary>
    public interface ISkipTranslation
    {
    }
}
