// The engine's part (not the game's code): loads the scene, runs the frames and turns typed commands
// into the taps, triggers and collisions Unity would deliver. The game's logic is all in src/.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Source.Masters;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds no state of its own: each Run call works on the live scene through Host and the game's
/// static instances, so many Example objects would all drive the same game.
/// </summary>
public class Example
{
    /// <summary>
    /// One frame at 60 frames a second. Every frame Example runs, including the one after loading,
    /// advances by this step.
    /// </summary>
    public const float Frame = 1 / 60f;

    /// <summary>
    /// Marks mistakes in a command's own words. Run catches it and prints it. Any other exception,
    /// such as one thrown by a game script, leaves Run.
    /// </summary>
    class BadCommand : Exception
    {
        public BadCommand(string message) : base(message) { }
    }

    // Loads the scene and runs its first frame.
    public Example()
    {
        // Resets Host before building, so a second Example starts from an empty world rather than
        // adding to the last one.
        Host.Reset();
        // onGameStateChange is static and outlives any scene. Removing PrintState before adding it
        // keeps each state printed once, however many Examples are made.
        GameMaster.onGameStateChange -= PrintState;
        GameMaster.onGameStateChange += PrintState;
        Scene.Build();
        Host.RunFrame(Frame);
    }

    static void PrintState(GameMaster.GameState state) => Console.WriteLine("state: " + state);

    // Runs one command line; false once the game has quit.
    public bool Run(string line)
    {
        // Runs of spaces collapse, so "wait   1" is two words. A blank line gives no words and
        // returns at once, without a frame and without DestroyPending.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            // The key joins the command and its word count, e.g. "put Truck 1 2 3" gives "put/5".
            // A known command with the wrong number of arguments falls to default and is reported
            // as unknown.
            switch (words[0] + "/" + words.Length)
            {
                case "click/2":
                    var go = Find(words[1]);
                    var button = go.GetComponent<Button>() ?? throw new BadCommand(words[1] + " is not a button");
                    // The listeners run only when a real tap could reach them: the object is
                    // active in the hierarchy and the Button is enabled and interactable.
                    // Otherwise the command prints a notice, not an error.
                    if (go.activeInHierarchy && button.enabled && button.interactable) button.onClick.Invoke();
                    else Console.WriteLine(words[1] + " cannot be tapped now");
                    break;
                case "press/2":
                    // Every IPointerDownHandler on the object gets its own empty PointerEventData.
                    // Active throws first if the object or a parent is inactive.
                    foreach (var h in Active(words[1]).GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData());
                    break;
                case "release/2":
                    foreach (var h in Active(words[1]).GetComponents<IPointerUpHandler>()) h.OnPointerUp(new PointerEventData());
                    break;
                case "wait/2":
                    // Converts seconds to a whole number of frames, rounded to the nearest: "wait
                    // 0.5" runs 30 frames, "wait 0.005" rounds 0.3 to 0 and runs none, and a
                    // negative time runs none.
                    for (int i = (int)Math.Round(Number(words[1]) / Frame); i > 0; i--) Host.RunFrame(Frame);
                    break;
                case "drive/2":
                    GameMaster.instance.playerCarGO.GetComponent<RCCCarControllerV2>().speed = Number(words[1]);
                    break;
                case "put/5":
                    // Words 2 to 4 are x, y and z in world space. Find, not Active, is used, so
                    // inactive objects can be placed too.
                    Find(words[1]).transform.position = Vector(words);
                    break;
                case "turn/5":
                    // Sets the rotation as Euler angles in degrees, replacing the old rotation
                    // rather than adding to it.
                    Find(words[1]).transform.eulerAngles = Vector(words);
                    break;
                case "enter/3":
                case "exit/3":
                    var trigger = Active(words[1]);
                    var other = Active(words[2]);
                    // Both objects get the message, each with the other's collider, as Unity calls
                    // the trigger callback on both sides. Both objects must be active.
                    string message = words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit";
                    trigger.SendMessage(message, ColliderOf(other));
                    other.SendMessage(message, ColliderOf(trigger));
                    break;
                case "hit/2":
                    var truck = GameMaster.instance.playerCarGO;
                    var obstacle = Active(words[1]);
                    // Builds the Collision by hand with only gameObject and collider set. The
                    // truck comes from GameMaster and is not checked for being active.
                    truck.SendMessage("OnCollisionEnter", new Collision { gameObject = obstacle, collider = ColliderOf(obstacle) });
                    obstacle.SendMessage("OnCollisionEnter", new Collision { gameObject = truck, collider = ColliderOf(truck) });
                    break;
                case "show/2":
                    Show(Find(words[1]), "");
                    break;
                case "quit/1":
                    // Returns before DestroyPending, and Program stops reading lines.
                    Host.Quit();
                    return false;
                default:
                    throw new BadCommand("unknown command: " + line.Trim() + " (see the README)");
            }
        }
        catch (BadCommand e)
        {
            // Only BadCommand is caught here. On any other exception DestroyPending is skipped for
            // that line.
            Console.WriteLine("error: " + e.Message);
        }
        // Runs after every command except quit, including one that printed an error.
        Host.DestroyPending();
        return true;
    }

    // A unique name, or a path Parent/Child; NAME#2 is the second object of that name.
    public static GameObject Find(string path)
    {
        // "Trailer#2" splits into the name and the 1-based number 2, giving index 1. A suffix that
        // is not a number gives index 0, and "#0" gives -1, which is reported as no object.
        var parts = path.Split('#');
        int index = parts.Length > 1 && int.TryParse(parts[1], out int n) ? n - 1 : 0;
        var names = parts[0].Split('/');
        // Matching starts at the last name and walks up through parents, so "Truck/Trailer" finds
        // a Trailer whose parent is Truck, at any depth below the root. The order among matches is
        // that of Host.Objects.
        var found = Host.Objects.Where(o => Matches(o.transform, names, names.Length - 1)).ToList();
        if (index < 0 || index >= found.Count) throw new BadCommand("no object " + path);
        return found[index];
    }

    /// <summary>
    /// Compares names[i] with t, then t's parent with names[i-1]. It succeeds at i == 0 without
    /// looking at higher ancestors. It fails if a parent runs out (null) before the names do.
    /// </summary>
    static bool Matches(Transform t, string[] names, int i) =>
        t != null && t.gameObject.name == names[i] && (i == 0 || Matches(t.parent, names, i - 1));

    static GameObject Active(string path)
    {
        var go = Find(path);
        if (!go.activeInHierarchy) throw new BadCommand(path + " is not active");
        return go;
    }

    static Collider ColliderOf(GameObject go) => go.GetComponent<Collider>() ?? throw new BadCommand(go.name + " has no collider");

    /// <summary>
    /// The invariant culture reads "1.5" the same under any locale. NumberStyles.Float allows a
    /// sign, a decimal point and an exponent, but no thousands separators.
    /// </summary>
    static float Number(string word) =>
        float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : throw new BadCommand("not a number: " + word);

    static Vector3 Vector(string[] words) => new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));

    /// <summary>
    /// Members declared on these engine types are left out of Show. Members from other bases, such
    /// as UI base classes, are still printed.
    /// </summary>
    static readonly Type[] EngineBases = { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

    // The object and what is under it: active or not, position, and each component's plain values.
    static void Show(GameObject go, string indent)
    {
        // Uses activeSelf, so a child under an inactive parent is still shown as [active].
        Console.WriteLine(indent + go.name + (go.activeSelf ? " [active] at " : " [inactive] at ") + go.transform.position);
        // Transform is skipped because its position is already on the object's line.
        foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            // Takes public instance fields and non-indexed properties. Methods and other members
            // get a null type and drop out, as do values that are not a primitive, an enum or a
            // string. Strings are quoted. A null string is not a string pattern match, so it
            // prints as an empty value, e.g. name=.
            var values = string.Join(" ", c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => !EngineBases.Contains(m.DeclaringType))
                .Select(m => m is FieldInfo f ? (m.Name, f.FieldType, f.GetValue(c))
                    : m is PropertyInfo p && p.GetIndexParameters().Length == 0 ? (m.Name, p.PropertyType, p.GetValue(c)) : (m.Name, null, null))
                .Where(v => v.Item2 != null && (v.Item2.IsPrimitive || v.Item2.IsEnum || v.Item2 == typeof(string)))
                .Select(v => v.Item1 + "=" + (v.Item3 is string s ? "\"" + s + "\"" : Convert.ToString(v.Item3, CultureInfo.InvariantCulture))));
            // Components with no printable values get no line.
            if (values != "") Console.WriteLine(indent + "  " + c.GetType().Name + ": " + values);
        }
        // Recurses into every child, inactive ones included, adding two spaces of indent per
        // level.
        for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, indent + "  ");
    }
}
