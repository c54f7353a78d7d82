/*
 * Builds the lobby as a tree under Root and keeps Root inactive until everything is filled and
 * wired, so no Awake or OnEnable runs while references are still null. Controllers are added
 * active and pages inactive. Each script's public and [SerializeField] fields then get fresh
 * objects named after the field. The scripts list is also the registry that Script and Make search
 * by type or name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using TorriVik.RummySport;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the lobby scene as the engine would: each page a GameObject holding its handler,
/// inactive until shown, and every scene reference filled with an object named after its field.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Null until Load runs.
    /// </summary>
    public static GameObject Root;
    /// <summary>
    /// Every script made by Add, in creation order; Make reuses these, so each script type other
    /// than a plain UIHandler exists once.
    /// </summary>
    private static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    public static void Load()
    {
        // Clears the engine's behaviours, coroutines, prefs and volume so that a reload starts
        // afresh.
        Engine.Reset();
        scripts.Clear();
        Root = new GameObject("Scene");
        // While Root is inactive, AddComponent and SetActive on its children run no lifecycle
        // methods.
        Root.SetActive(false);
        foreach (Type controller in new[] { typeof(GameController), typeof(UIController), typeof(CommonFunctions), typeof(WebApiManager), typeof(PlayFabManager), typeof(MenuTab) })
            Add(controller, controller.Name, true);
        foreach (Type page in new[] { typeof(SettingsHandler), typeof(WalletHandeler), typeof(WithdrawHandeler), typeof(AlertWindow) })
            Add(page, page.Name, false);
        // Loops by index rather than foreach, because Fill can call Add through Make and append
        // scripts mid-loop; the new ones are filled too.
        for (int i = 0; i < scripts.Count; i++)
            Fill(scripts[i]);
        // Runs after Fill, because Wire reads the fields Fill set.
        Wire();
        // Awake then OnEnable run down the tree in creation order: GameController first, MenuTab
        // last, with inactive pages skipped.
        Root.SetActive(true);
    }

    private static MonoBehaviour Add(Type type, string name, bool active)
    {
        GameObject page = new GameObject(name, Root);
        // The new object is under the inactive Root, so this changes no activity and calls
        // nothing.
        page.SetActive(active);
        MonoBehaviour script = (MonoBehaviour)page.AddComponent(type);
        scripts.Add(script);
        return script;
    }

    private static void Fill(MonoBehaviour script)
    {
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // A private field without SerializeField, or one Make returns null for (strings,
            // numbers), keeps its initial value.
            object value = field.IsPublic || field.IsDefined(typeof(SerializeField)) ? Make(field.FieldType, field.Name, script.gameObject) : null;
            if (value != null)
                field.SetValue(script, value);
        }
    }

    /// <summary>
    /// A script reference joins the scene's one script of that type; a plain UIHandler is a page
    /// of its own.
    /// </summary>
    private static object Make(Type type, string name, GameObject parent)
    {
        if (type == typeof(GameObject))
            return new GameObject(name, parent);
        if (type == typeof(Sprite))
            return new Sprite { name = name };
        // Each array of non-primitive elements gets six elements named after the field plus an
        // index, e.g. Amount0 to Amount5; an int[] falls through to null.
        if (type.IsArray && !type.GetElementType().IsPrimitive)
        {
            Array items = Array.CreateInstance(type.GetElementType(), 6);
            for (int i = 0; i < items.Length; i++)
                items.SetValue(Make(type.GetElementType(), name + i, parent), i);
            return items;
        }
        if (typeof(MonoBehaviour).IsAssignableFrom(type))
            return (type == typeof(UIHandler) ? null : scripts.Find(s => s.GetType() == type)) ?? Add(type, name, false);
        if (typeof(Component).IsAssignableFrom(type))
            return new GameObject(name, parent).AddComponent(type);
        return null;
    }

    /// <summary>
    /// What the scene's inspector sets beyond plain references.
    /// </summary>
    private static void Wire()
    {
        SettingsHandler settings = Script<SettingsHandler>();
        // The new bool is dropped, because these handlers take no argument.
        Field<Toggle>(settings, "_toggleSound").onValueChanged.AddListener(on => settings.Toggle_Sound_On_Off());
        Field<Toggle>(settings, "_toggleVibrate").onValueChanged.AddListener(on => settings.Toggle_Vibrate_On_Off());
        Field<Slider>(settings, "_volumeSlider").onValueChanged.AddListener(settings.OnSliderValueChanged);
        settings.bg.rectTransform.anchoredPosition = new Vector2(settings.XOffPos, 0);
        Script<WalletHandeler>().isNeedHidePanner = true;
        // Make left this object active, as every new GameObject is, so the loading panel starts
        // hidden here.
        Script<UIController>().loadingPanel.SetActive(false);

        WithdrawHandeler withdraw = Script<WithdrawHandeler>();
        Field<TMP_InputField>(withdraw, "amountInput").onEndEdit.AddListener(withdraw.OnEndEditInput);
        // A text child gives the submit button a label that Describe prints.
        new GameObject("label", Field<Button>(withdraw, "submitGo").gameObject).AddComponent<TextMeshProUGUI>().text = "WITHDRAW";
        foreach (Toggle preset in withdraw.Amount)
            preset.group = withdraw.AmountToggle;
        // Adds one quick toggle per default amount, each on its own object in the ToggleManager
        // group.
        for (int i = 0; i < withdraw.defaultAmounts.Length; i++)
        {
            Toggle quick = (Toggle)Make(typeof(Toggle), "QuickDepositToggles" + i, withdraw.gameObject);
            quick.group = withdraw.ToggleManager;
            withdraw.QuickDepositToggles.Add(new QuickDepositData { QuickToggle = quick, ToggleValue = withdraw.defaultAmounts[i] });
        }
    }

    private static T Field<T>(object script, string name)
    {
        // Reads a non-public instance field by name and casts it to T.
        return (T)script.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);
    }

    public static T Script<T>() where T : MonoBehaviour
    {
        // First throws when the scene has no script of type T.
        return scripts.OfType<T>().First();
    }

    /// <summary>
    /// A page or controller by its class or object name.
    /// </summary>
    public static MonoBehaviour Script(string name)
    {
        // Matching by object name as well reaches pages added from a field, such as "homePage".
        return scripts.Find(s => s.GetType().Name == name || s.gameObject.name == name) ?? throw new ArgumentException("no page or controller " + name);
    }

    public static IEnumerable<GameObject> Objects(GameObject from)
    {
        // Parent comes before its children, depth first.
        return new[] { from }.Concat(from.children.SelectMany(Objects));
    }

    public static GameObject Find(string name)
    {
        // When names repeat, such as each button's "label", the first in depth-first order wins.
        return Objects(Root).FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);
    }

    public static T Find<T>(string name)
    {
        // An object without that component gives null here and becomes an ArgumentException.
        return Find(name).GetComponent<T>() ?? throw new ArgumentException($"{name} is no {typeof(T).Name}");
    }
}
