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

    private object widget;

    /// <summary>
    /// Only the last widget passed is kept, and nothing reads it back, so nothing is shown; the
    /// plugin would hand it to the widget service instead.
    /// </summary>
    public void UpdateWidget(object widget) { this.widget = widget; }
}

// The plugin passes these as Java objects; here GetAndroidJavaObject gives the object itself.
public class GroupedListHeroWidget
{
    public enum VisualStyle { DEFAULT, HIGHLIGHTED }

    private object groups;
    public void SetGroups(object groups) { this.groups = groups; }
    public object GetAndroidJavaObject() { return this; }

    public class GroupList
    {
        private readonly List<Group> items = new List<Group>();
        public void Add(Group group) { items.Add(group); }
        public object GetAndroidJavaObject() { return this; }
    }

    public class Group
    {
        private string name;
        private object entries;
        public void SetGroupName(string name) { this.name = name; }
        public void SetListEntries(object entries) { this.entries = entries; }
    }

    public class ListEntryList
    {
        private readonly List<ListEntry> items = new List<ListEntry>();
        public void Add(ListEntry entry) { items.Add(entry); }
        public object GetAndroidJavaObject() { return this; }
    }

    public class ListEntry
    {
        private string intent, primaryText, secondaryText;
        private VisualStyle style;
        private readonly Dictionary<int, string> icons = new Dictionary<int, string>();
        public void SetContentIntent(string intent) { this.intent = intent; }
        public void SetVisualStyle(VisualStyle style) { this.style = style; }
        public void SetPrimaryText(string text) { primaryText = text; }
        public void SetSecondaryText(string text) { secondaryText = text; }
        public void SetIcon(int index, string url) { icons[index] = url; }
    }
}
