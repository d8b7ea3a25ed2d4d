/// <summary>
/// A label whose source text may embed picture codes. No pictures are drawn here: the text is
/// shown as given.
/// </summary>
public class TextPicture_UILabel : UILabel
{
    private string m_srcText = string.Empty;

    public string srcText
    {
        set
        {
            m_srcText = value ?? string.Empty;
            text = m_srcText;
        }
        get { return m_srcText; }
    }
}
