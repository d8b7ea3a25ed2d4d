/*
 * Shows a panel where the player types a redemption code and submits it, and provides MD5 helpers
 * that turn strings into lowercase hex digests. OnStart looks up the input and wires the OK and
 * close buttons. OnActive then resets the label to the prompt text each time the panel opens. The
 * OK handler treats that same prompt text as empty, so both strings must stay identical.
 */
using UnityEngine;

public class ExchangeWindow : SingletonWindow<ExchangeWindow>
{
    public ExchangeWindow(): base(WindowDef.LayerType.Panel2) { }
    public override string Bundle { get { return "ExchangeWindow"; } }
    UIInput _input;
    UILabel _lable;
    public override void Open()
    {
        base.Open();
    }
    protected override void OnStart()
    {
        base.OnStart();
        _input = Find<UIInput>("AnchorCenter/Input");
        _lable = Find<UILabel>("AnchorCenter/Input/Label");
        Register("AnchorCenter/BtnOk").onClick = onModifyExchangeNum;
        Register("AnchorCenter/BG/btn_close").onClick = onBtnClose;
    }
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            _input.label.text = "请输入兑换码";
        }
    }

    /// <summary>
    /// The check uses the label text itself, so an untouched field still showing the prompt is
    /// never submitted. The code goes to PluginRequest with the device identifier, and BusyWindow
    /// is opened afterwards.
    /// </summary>
    void onModifyExchangeNum(GameObject go) {
        if (Utils.IsNullOrWhiteSpace(_input.label.text) || _input.label.text == "请输入兑换码")
        {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("_input.label.text = " + _input.label.text);
        PluginRequest.Instance.SumbitExchangeCode(_input.label.text, SystemInfo.deviceUniqueIdentifier);

        BusyWindow.Instance.Open();
    }
    void onBtnClose(GameObject go) {
        // The GameObject is destroyed after closing, not just hidden.
        Close();
        Object.Destroy(Wnd);
    }

    /// <summary>
    /// The fields are joined as appId, code, imei in that fixed order, followed by a fixed trailing
    /// part, before hashing. Reordering them changes the digest.
    /// </summary>
    public static string MD5(string code, string appId, string imei)
    {
        string sign = string.Empty;
        string s = "appId="+appId+"&code="+code+"&imei="+imei+"&"+"YOUR_API_SECRET";//获取客户端加密字符串
        
        sign = Md5Sum(s);//加密

        
        Logger.Debug("sign = " + sign);
        return sign;
    }

        /// <summary>
        /// ASCII encoding turns any non-ASCII character into '?' before hashing. Each of the 16
        /// hash bytes becomes two hex digits, giving 32 characters.
        /// </summary>
        public static string Md5Sum(string input)
        {
            Logger.Debug("input111");
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            Logger.Debug("input222");
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            Logger.Debug("input333");
            byte[] hash = md5.ComputeHash(inputBytes);
            Logger.Debug("input444");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
          
            return sb.ToString();
        }

        /// <summary>
        /// Gives the same hex form as Md5Sum but over UTF-8 bytes, so the two agree only on
        /// pure-ASCII input.
        /// </summary>
        private static string UserMd5(string str) {
            string cl = str;  
            string pwd = "";  
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();  //实例化一个md5对像  
            
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　　  
            byte[] s = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(cl));  
            for (int i = 0; i < s.Length; i++)  
            {  
                pwd = pwd + s[i].ToString("x2");  
                 
            }  
            return pwd;  
        }
}
