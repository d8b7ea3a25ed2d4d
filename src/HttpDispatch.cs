using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using CodeTitans.JSon;

/// <summary>
/// Sends requests to the game server (address from StreamingAssets/settings.json) as
/// GET http://host:port/?GetRequire() and dispatches the JSON replies in Update, on the main thread:
/// the factory of the reply's action builds the packet, error_code is filled, the handle runs it.
/// </summary>
public class HttpDispatch
{
    private Dictionary<string, HttpPacketFactory> factorys_ = new Dictionary<string, HttpPacketFactory>();
    private Dictionary<string, HttpHandleBase> handles_ = new Dictionary<string, HttpHandleBase>();

    // Requests on the way; HttpClient runs them off the main thread.
    private List<Task<string>> requests_ = new List<Task<string>>();

    private HttpClient client_;
    private string url_;

    protected void RegisterFactory(HttpPacketFactory factory)
    {
        factorys_[factory.GetPacketAction()] = factory;
    }

    protected void RegisterHandle(HttpHandleBase handle)
    {
        handles_[handle.GetAction()] = handle;
    }

    public void Send(HttpPacketBase req)
    {
        if (client_ == null)
        {
            LoadSettings();
        }
        string url = url_ + req.GetRequire();
        Logger.Debug("HttpDispatch.Send " + url);
        requests_.Add(client_.GetStringAsync(url));
    }

    /// <summary>
    /// Called every frame by Framework.Update: finished requests are dispatched here.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < requests_.Count; )
        {
            Task<string> task = requests_[i];
            if (!task.IsCompleted)
            {
                i++;
                continue;
            }
            requests_.RemoveAt(i);

            if (task.IsCanceled)
            {
                // HttpClient cancels the request when its Timeout passes.
                OnTimeout();
            }
            else if (task.IsFaulted)
            {
                Logger.Debug("HttpDispatch: " + task.Exception.GetBaseException().Message);
                OnDisconnect();
            }
            else
            {
                OnReceive(task.Result);
            }
        }
    }

    private void OnReceive(string text)
    {
        Logger.Debug("HttpDispatch.OnReceive " + text);

        HttpPacketBase packet;
        HttpHandleBase handle;
        try
        {
            IJSonObject json = new JSonReader().ReadAsJSonObject(text);
            string action = json["action"].StringValue;
            HttpPacketFactory factory;
            if (!factorys_.TryGetValue(action, out factory) || !handles_.TryGetValue(action, out handle))
            {
                OnDataError();
                return;
            }
            packet = factory.Create(json);
            packet.error_code = json["error_code"].Int32Value;
        }
        catch (Exception e)
        {
            Logger.Debug("HttpDispatch: bad reply " + e.Message);
            OnDataError();
            return;
        }

        handle.Excute(packet);
    }

    private void LoadSettings()
    {
        string text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "settings.json"));
        IJSonObject json = new JSonReader().ReadAsJSonObject(text);
        url_ = "http://" + json["server_host"].StringValue + ":" + json["server_port"].Int32Value + "/?";
        client_ = new HttpClient();
        client_.Timeout = TimeSpan.FromSeconds(json["timeout_seconds"].Int32Value);
    }

    public virtual void OnDataError()
    {

    }

    public virtual void OnDisconnect()
    {

    }

    public virtual void OnTimeout()
    {

    }
}
