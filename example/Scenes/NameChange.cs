// Builds NameChangeScene for the host: the name field with Done and Cancel, and the fader.
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
    public static void NameChange()
    {
        Singletons();
        MainCamera(new Color(0.1f, 0.1f, 0.15f));
        Fader();
        Transform ui = Canvas().transform;
        Text("Title", ui, "Enter your name");
        var script = Obj("NameChange").AddComponent<NameChangeScript>();
        script.NameField = Obj("NameField", ui, 0, 0, true).AddComponent<InputField>();
        Button("_Btn_Done", ui, script._Btn_Done, "D o n e");
        Button("_Btn_Cancel", ui, script._Btn_Cancel, "C a n c e l");
    }
}
