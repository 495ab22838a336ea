// Stand-in for the channel SDKs (sign-in, pay, anti-addiction, analytics): it keeps the sign-in
// state and records each call; pay always answers unpaid.
using System.Collections.Generic;

public class SdkFunc
{
    public static readonly SdkFunc Instance = new SdkFunc();
    public bool IsLogined = true;
    public List<string> calls = new List<string>();

    public void Login()
    {
        calls.Add("Login");
        IsLogined = true;
    }

    public void OnLogin(bool success)
    {
        calls.Add("OnLogin " + success);
        IsLogined = success;
    }

    public void AntiAddictionQuery(string uid, string token)
    {
        calls.Add("AntiAddictionQuery " + uid + " " + token);
    }

    public bool Pay(string order, string vivoOrder, string vivoSignature)
    {
        calls.Add("Pay " + order + " " + vivoOrder + " " + vivoSignature);
        return false;
    }
}

public class AndroidSdk
{
    public int reYunRegists;

    public void Rigist_ReYun()
    {
        reYunRegists++;
    }
}
