/*
 * Shows a caption, a message and up to three buttons, and sends each button to the caller's
 * callback. Every Open overload goes through Show, which first closes any box still open, stores
 * the texts, mode and callbacks in fields, and then opens the window. When the window becomes
 * active, Refresh fills the labels and decides which buttons are visible from those fields. Hide
 * is the shared exit: it forgets all four callbacks before closing, so each handler copies the
 * callbacks it needs into locals first. Only Close and the cancel button run onClose.
 */
using System;
using UnityEngine;

/// <summary>
/// The confirmation box. The OK button (and the middle button of the three-button form) runs its
/// callback and closes; closing any other way - the cancel button, the close button, the back key
/// through Close() or being replaced by the next box - runs onClose.
/// </summary>
public class MessageBox : SingletonWindow<MessageBox>
{
    public enum Mode
    {
        Ok,                 // 一个按钮
        OkCancel,           // 两个按钮
        OkCancelMiddle,     // 购买失败
        Cancel,
        OkMultilingual,     // 三个按钮文字
    }

    private UILabel lb_caption;
    private UILabel lb_content;
    private GameObject btn_ok;
    private GameObject btn_cancel;
    private GameObject btn_middle;

    private string m_caption = string.Empty;
    private string m_content = string.Empty;
    private string m_okText;
    private string m_cancelText;
    private string m_middleText;
    private Mode m_mode;
    private Action<Array> m_onOk;
    private Action<Array> m_onCancel;
    private Utils.VoidHandle m_onMiddle;
    private Utils.VoidHandle m_onClose;

    public MessageBox() : base(WindowDef.LayerType.Panel5)
    {
    }

    public override string Bundle
    {
        get
        {
            return "MessageBox";
        }
    }

    /// <summary>
    /// The buttons keep their default texts, so here only mode OkCancel shows the cancel button,
    /// because no cancelText is given.
    /// </summary>
    public static void Open(string caption, string content, Mode mode, Action<Array> onOk = null, Action<Array> onCancel = null, Utils.VoidHandle onClose = null)
    {
        Instance.Show(caption, content, null, null, null, mode, onOk, onCancel, null, onClose);
    }

    /// <summary>
    /// cancelText null gives one button (unless mode is OkCancel).
    /// </summary>
    public static void Open(string caption, string content, string okText, string cancelText, Mode mode, Action<Array> onOk, Action<Array> onCancel = null, Utils.VoidHandle onClose = null, int n = 0)
    {
        // The middle text is null, so the middle button stays hidden and no onMiddle is stored.
        Instance.Show(caption, content, okText, cancelText, null, mode, onOk, onCancel, null, onClose);
    }

    /// <summary>
    /// Three buttons: okText's runs onOk, middleText's runs onMiddle (both close without onClose),
    /// cancelText's (hidden when it is empty) runs onCancel and closes like cancel.
    /// </summary>
    public static void Open(string caption, string content, string okText, string middleText, string cancelText, Mode mode, Action<Array> onOk, Action<Array> onCancel, Utils.VoidHandle onMiddle, Utils.VoidHandle onClose)
    {
        Instance.Show(caption, content, okText, cancelText, middleText, mode, onOk, onCancel, onMiddle, onClose);
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.lb_caption = this.Find<UILabel>("AnchorCenter/lb_caption");
        this.lb_content = this.Find<UILabel>("AnchorCenter/lb_content");
        this.btn_ok = this.Find("AnchorCenter/Btn_ok");
        this.btn_cancel = this.Find("AnchorCenter/Btn_cancel");
        this.btn_middle = this.Find("AnchorCenter/Btn_middle");
        this.Register(this.btn_ok).onClick = new UIEventListener.VoidDelegate(this.OnClickOk);
        this.Register(this.btn_cancel).onClick = new UIEventListener.VoidDelegate(this.OnClickCancel);
        this.Register(this.btn_middle).onClick = new UIEventListener.VoidDelegate(this.OnClickMiddle);
        this.Register("AnchorCenter/btn_close").onClick = new UIEventListener.VoidDelegate(this.OnClickClose);
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Refresh();
        }
    }

    /// <summary>
    /// onClose runs only for a box that is open, so the Close that Show calls before the first box
    /// does nothing.
    /// </summary>
    public override void Close()
    {
        if (!IsOpened)
        {
            return;
        }
        // Taken before Hide, which clears m_onClose.
        Utils.VoidHandle onClose = m_onClose;
        Hide();
        if (onClose != null)
        {
            onClose();
        }
    }

    private void Show(string caption, string content, string okText, string cancelText, string middleText, Mode mode,
                      Action<Array> onOk, Action<Array> onCancel, Utils.VoidHandle onMiddle, Utils.VoidHandle onClose)
    {
        // A box still open is replaced, which closes it the "other way".
        Close();
        // Null texts become empty strings, so the labels never receive null.
        m_caption = caption ?? string.Empty;
        m_content = content ?? string.Empty;
        m_okText = okText;
        m_cancelText = cancelText;
        m_middleText = middleText;
        m_mode = mode;
        m_onOk = onOk;
        m_onCancel = onCancel;
        m_onMiddle = onMiddle;
        m_onClose = onClose;
        // Close ran just before, so this opens a closed window rather than refreshing one that is
        // already showing.
        base.Open();
    }

    private void Refresh()
    {
        lb_caption.text = m_caption;
        lb_content.text = m_content;
        btn_ok.transform.Find("Label").GetComponent<UILabel>().text = string.IsNullOrEmpty(m_okText) ? "确定" : m_okText;
        // For example, mode Ok with cancelText null hides cancel; mode Ok with cancelText "返回"
        // shows it; mode OkCancel with cancelText null shows it labelled "取消".
        bool showCancel = m_mode == Mode.OkCancel || !string.IsNullOrEmpty(m_cancelText);
        btn_cancel.SetActive(showCancel);
        btn_cancel.transform.Find("Label").GetComponent<UILabel>().text = string.IsNullOrEmpty(m_cancelText) ? "取消" : m_cancelText;
        btn_middle.SetActive(!string.IsNullOrEmpty(m_middleText));
        // The label is set even when the button is hidden; a null middle text gives an empty
        // label.
        btn_middle.transform.Find("Label").GetComponent<UILabel>().text = m_middleText ?? string.Empty;
    }

    // Closes without onClose and forgets the callbacks.
    private void Hide()
    {
        // Cleared so that a callback left from this box can never fire for the next one.
        m_onOk = null;
        m_onCancel = null;
        m_onMiddle = null;
        m_onClose = null;
        base.Close();
    }

    private void OnClickOk(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Action<Array> onOk = m_onOk;
        // Closed first: the callback may open the next box.
        Hide();
        if (onOk != null)
        {
            // The callback gets an empty array, so no values are passed to it.
            onOk(new object[0]);
        }
    }

    private void OnClickMiddle(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Utils.VoidHandle onMiddle = m_onMiddle;
        Hide();
        if (onMiddle != null)
        {
            onMiddle();
        }
    }

    private void OnClickCancel(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Action<Array> onCancel = m_onCancel;
        Utils.VoidHandle onClose = m_onClose;
        Hide();
        // onCancel runs before onClose, and both run only after the box has closed. Either one may
        // open a new box without losing the other call.
        if (onCancel != null)
        {
            onCancel(new object[0]);
        }
        if (onClose != null)
        {
            onClose();
        }
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // The close button goes through Close, so it runs onClose but never onCancel.
        Close();
    }
}
