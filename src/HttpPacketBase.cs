using UnityEngine;

/// <summary>
/// Base of every request and reply packet. A request and its reply carry the same action string.
/// </summary>
public class HttpPacketBase
{
    protected string action_;

    /// <summary>
    /// 0 = ok. Set by HttpDispatch from the reply before the handle runs.
    /// </summary>
    public int error_code;

    public HttpPacketBase()
    {

    }

    /// <summary>
    /// Query string of the request: "action=&lt;action_&gt;"; subclasses append "&amp;name=value".
    /// </summary>
    public virtual string GetRequire()
    {
        return "action=" + action_;
    }
}
