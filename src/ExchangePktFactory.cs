/*
 * Builds an ExchangePktAck from the reply JSON. Only keys that are present are copied, so an
 * absent key leaves that field at its default. "items" is an object whose member names are item
 * ids and whose values are counts in string form.
 */
using CodeTitans.JSon;
using UnityEngine;

public class ExchangePktFactory : HttpPacketFactory
{
    public ExchangePktFactory()
    {

    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        ExchangePktAck packet = new ExchangePktAck();

        if (json.Contains("code"))
        {
            packet.code = json["code"].Int32Value;
        }
        if (json.Contains("msg"))
        {
            packet.msg = json["msg"].StringValue;
        }
        if (json.Contains("items"))
        {
            // Same reading as PluginResponse.ExchangeResult: the ids are the names, the counts are
            // strings.
            IJSonObject items = json["items"];
            foreach (string name in items.Names)
            {
                // For example, {"101":"5"} becomes ItemData(101, 5); int.Parse throws on a name or
                // count that is not a whole number.
                packet.items.Add(new ItemData(int.Parse(name), int.Parse(items[name].StringValue)));
            }
        }

        return packet;
    }

    public override string GetPacketAction()
    {
        return "exchange";
    }
}
