// Stand-in for the Amazon Hero Widget plugin (global HeroWidgetServiceWrapper, GroupedListHeroWidget), headless:
// the widget service is not available; the widget objects just hold what they are given.
using System.Collections.Generic;

public class HeroWidgetServiceWrapper
{
    private static HeroWidgetServiceWrapper instance;

    public static HeroWidgetServiceWrapper Instance() { return instance ?? (instance = new HeroWidgetServiceWrapper()); }

    // Only an Amazon device runs the widget service.
    public bool IsServiceAvailable() { return false; }

    public GroupedListHeroWidget CreateGroupedListHeroWidget() { return new GroupedListHeroWidget(); }
    public GroupedListHeroWidget.GroupList CreateGroupedListGroupList() { return new GroupedListHeroWidget.GroupList(); }
    public GroupedListHeroWidget.Group CreateGroupedListGroup() { return new GroupedListHeroWidget.Group(); }
    public GroupedListHeroWidget.ListEntryList CreateGroupedListListEntryList() { return new GroupedListHeroWidget.ListEntryList(); }
    public GroupedListHeroWidget.ListEntry CreateGroupedListListEntry() { return new GroupedListHeroWidget.ListEntry(); }

    public object LastWidget { get; private set; }

    public void UpdateWidget(object widget) { LastWidget = widget; }
}

// The plugin passes these as Java objects; here GetAndroidJavaObject gives the object itself.
public class GroupedListHeroWidget
{
    public enum VisualStyle { DEFAULT, HIGHLIGHTED }

    public object Groups { get; private set; }
    public void SetGroups(object groups) { Groups = groups; }
    public object GetAndroidJavaObject() { return this; }

    public class GroupList
    {
        public readonly List<Group> Items = new List<Group>();
        public void Add(Group group) { Items.Add(group); }
        public object GetAndroidJavaObject() { return this; }
    }

    public class Group
    {
        public string GroupName { get; private set; }
        public object ListEntries { get; private set; }
        public void SetGroupName(string name) { GroupName = name; }
        public void SetListEntries(object entries) { ListEntries = entries; }
        public object GetAndroidJavaObject() { return this; }
    }

    public class ListEntryList
    {
        public readonly List<ListEntry> Items = new List<ListEntry>();
        public void Add(ListEntry entry) { Items.Add(entry); }
        public object GetAndroidJavaObject() { return this; }
    }

    public class ListEntry
    {
        public string ContentIntent { get; private set; }
        public VisualStyle Style { get; private set; }
        public string PrimaryText { get; private set; }
        public string SecondaryText { get; private set; }
        public readonly Dictionary<int, string> Icons = new Dictionary<int, string>();
        public void SetContentIntent(string intent) { ContentIntent = intent; }
        public void SetVisualStyle(VisualStyle style) { Style = style; }
        public void SetPrimaryText(string text) { PrimaryText = text; }
        public void SetSecondaryText(string text) { SecondaryText = text; }
        public void SetIcon(int index, string url) { Icons[index] = url; }
    }
}
