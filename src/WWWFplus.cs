using UnityEngine;

/// <summary>
/// A server call made in two steps: fields are added to data first, and the request is sent
/// (a POST of data) when www is first read. The device ID goes with every call, as it names the player.
/// </summary>
public class WWWFplus
{
    public string url;
    public WWWForm data;
    WWW TheWWW;

    public WWWFplus(string TheUrl)
    {
        url = TheUrl;
        data = new WWWForm();
        data.AddField("DeviceID", Settings.DeviceID);
    }

    public WWW www
    {
        get
        {
            if (TheWWW == null)
            {
                TheWWW = new WWW(url, data);
            }
            return TheWWW;
        }
    }
}
