using UnityEngine;

public class ModifyNameHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        ModifyNamePktAck ack = packet as ModifyNamePktAck;
        if (ack.error_code != 0)
        {
            TipsWindow.Open(ack.msg, 0f, 0f);
            return false;
        }

        // The name setter saves and refreshes MainFrameTopWindow; the name can be changed once.
        GameData.globalData.name = ack.name;
        GameData.globalData.canModifyName = 0;
        SingletonWindow<SetNameWindow>.Instance.Close();

        return true;
    }

    public override string GetAction()
    {
        return "modifyName";
    }
}
