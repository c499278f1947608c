// The menus scene ("EntryScene"): the root objects and the values a Unity scene file would hold.
using UnityEngine;

public static class MenusScene
{
    public static void Build() { }
}
