/// <summary>
/// 存档记录的基类：DataMgr 以 Key() 为键把整个对象（全部字段）存进 PlayerPrefs。
/// </summary>
public class Data
{
    public virtual string Key() { return GetType().Name; }
}
