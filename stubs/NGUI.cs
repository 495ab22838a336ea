// Stand-in for the NGUI widget library: widgets as plain components whose state the host's
// screen print shows. It draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public string text = "";

    public override string State
    {
        get { return "label \"" + text + "\""; }
    }
}

public class UIInput : UIWidget
{
    public string value = "";

    public override string State
    {
        get { return "input \"" + value + "\""; }
    }
}
