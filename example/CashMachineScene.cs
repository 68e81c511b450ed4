// A short example that does the Unity engine's part for hand_control. It builds the
// cash machine scene in code as the inspector would wire it, calls Start, runs frames of 1/60 s
// and delivers the fingertip's touches, read from standard input as "SECONDS TAG", one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class CashMachineScene
{
    /// <summary>Names of the notes, each also a field of hand_control.</summary>
    public static readonly string[] NoteNames = { "money1", "money2", "money3", "money4", "money5", "money6", "money7", "money8", "money9", "money5_1" };

    /// <summary>Tags of the screen's choices and the keypad, one object each.</summary>
    static readonly string[] ButtonTags = { "c_withdrawal", "c_check", "c_deposit", "c_money1", "c_money2", "c_money3", "c_money4", "c_option_yes", "c_option_no", "b_0", "b_1", "b_2", "b_3", "b_4", "b_5", "b_6", "b_7", "b_8", "b_9", "b_Enter", "b_cancel" };

    public readonly GameObject fingertip;
    public readonly hand_control control;
    public readonly GameObject handNode;
    public readonly GameObject headNode;
    public readonly GameObject screen;

    /// <summary>The next frame to run; frame n runs at n / 60 s.</summary>
    int frame;

    /// <summary>Builds a new scene, replacing whatever was there, and calls hand_control.Start.</summary>
    public CashMachineScene()
    {
        foreach (GameObject old in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            UnityEngine.Object.Destroy(old);
        }

        fingertip = new GameObject("fingertip");
        fingertip.AddComponent<AudioSource>();
        control = fingertip.AddComponent<hand_control>();

        handNode = new GameObject("HandNode");
        GameObject tracker = new GameObject("HandTracker") { tag = "T2" };
        tracker.AddComponent<NodesCon>().nodes = new[] { handNode };
        headNode = new GameObject("HeadNode");
        headNode.transform.position = new Vector3(0, 1.6F, -24F);

        // The card's and the receipt's own x axis points to world +z.
        GameObject card = new GameObject("c_card") { tag = "card" };
        card.transform.position = new Vector3(0, 1F, -24.8F);
        card.transform.localEulerAngles = new Vector3(0, -90, 0);
        GameObject receipt = new GameObject("receipt");
        receipt.transform.position = new Vector3(0.2F, 1F, -24.5F);
        receipt.transform.localEulerAngles = new Vector3(0, -90, 0);
        receipt.AddComponent<Renderer>();
        screen = new GameObject("screen");
        screen.AddComponent<Renderer>();
        foreach (string note in NoteNames)
        {
            new GameObject(note).transform.position = new Vector3(0.4F, 0.8F, -24.2F);
        }
        GameObject.Find("money1").tag = "money1";
        for (int i = 0; i < ButtonTags.Length; i += 1)
        {
            new GameObject(ButtonTags[i]) { tag = ButtonTags[i] }.transform.position = new Vector3(-0.3F + 0.03F * i, 1.3F, -24.6F);
        }

        // The inspector's wiring: each GameObject field gets the object of its name, each Texture
        // field a blank texture of its name.
        foreach (FieldInfo field in typeof(hand_control).GetFields())
        {
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(control, GameObject.Find(field.Name));
            }
            else if (field.FieldType == typeof(Texture))
            {
                field.SetValue(control, new Texture { name = field.Name });
            }
        }
        control.instrument = new AudioClip { name = "instrument" };

        Time.time = 0;
        fingertip.SendMessage("Start");
    }

    /// <summary>Runs every frame that starts before the given second, calling Update each frame.</summary>
    public void RunUntil(float seconds)
    {
        while (frame / 60F < seconds)
        {
            Time.time = frame / 60F;
            fingertip.SendMessage("Update");
            frame += 1;
        }
        Time.time = frame / 60F;
    }

    /// <summary>
    /// At the given second, moves the hand node to the object carrying the tag and delivers
    /// OnCollisionEnter naming it. Returns that object, or null when no object carries the tag.
    /// </summary>
    public GameObject Touch(float seconds, string tag)
    {
        RunUntil(seconds);
        GameObject target = GameObject.FindGameObjectWithTag(tag);
        if (target != null)
        {
            handNode.transform.position = target.transform.position;
            fingertip.SendMessage("OnCollisionEnter", new Collision(target));
        }
        return target;
    }

    /// <summary>The name of the texture the screen shows, or "(blank)".</summary>
    public string ScreenTexture()
    {
        Texture shown = screen.renderer.material.GetTexture("_MainTex");
        return shown == null ? "(blank)" : shown.name;
    }

    public static void Main()
    {
        CashMachineScene scene = new CashMachineScene();
        float last = 0;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                continue;
            }
            last = float.Parse(parts[0], CultureInfo.InvariantCulture);
            if (scene.Touch(last, parts[1]) == null)
            {
                Console.WriteLine(parts[0] + " " + parts[1] + ": no object carries this tag, skipped");
            }
            else
            {
                Console.WriteLine(parts[0] + " " + parts[1] + " -> state " + scene.control.start_state + ", screen " + scene.ScreenTexture());
            }
        }
        scene.RunUntil(last + 1);
        Console.WriteLine("state " + scene.control.start_state);
        foreach (string name in new[] { "c_card", "receipt" }.Concat(NoteNames))
        {
            GameObject thing = GameObject.Find(name);
            if (thing != null)
            {
                Console.WriteLine(name + " z " + thing.transform.position.z.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
