/*
 * Waits a set number of frames, then runs a garbage collection and unloads unused assets once.
 * After that it tells the shell's loading screen page that memory has been cleared. Update steps
 * through these phases using frameCount, hasUnloaded and done, and returns at once after done is
 * set. PrintObjectStats separately logs how many loaded objects exist of each runtime type.
 */
using System.Collections.Generic;
using UnityEngine;

public class MemoryClearer : MonoBehaviour 
{
    public int bufferFrames = 2;

    private int frameCount = 0;
    private bool hasUnloaded = false;
    private bool done = false;

    private void Update()
    {
        if (done)
        {
            return;
        }

        frameCount++;
        // With bufferFrames 2 the unload happens on the second Update. frameCount then restarts
        // for the second wait.
        if (frameCount >= bufferFrames)
        {
            if (hasUnloaded == false)
            {
                Util.DebugLog("MemoryClearer: GarbageCollecting/UnloadingUnusedAssets");
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
                hasUnloaded = true;
                frameCount = 0;
            }
            else
            {
                // After the second wait this check repeats every frame until the shell shows a
                // LoadingScreenPage, so a page that appears late still gets the notice.
                if (ShellManager.instance && ShellManager.instance.currentPage && (ShellManager.instance.currentPage is LoadingScreenPage))
                {
                    LoadingScreenPage loading_screen_page = (LoadingScreenPage)ShellManager.instance.currentPage;
                    Util.DebugLog("MemoryClearer: Done");
                    loading_screen_page.MemoryCleared();
                    done = true;
                }
            }
        }
    }

    /// <summary>
    /// A class rather than a struct, so incrementing count on the value taken from the dictionary
    /// updates the stored entry.
    /// </summary>
    private class TypeEntry
    {
        public System.Type type;
        public int count;

        public TypeEntry(System.Type typeIn, int countIn)
        {
            type = typeIn;
            count = countIn;
        }
    }

    private static int TypeEntrySort(TypeEntry a, TypeEntry b)
    {
        return string.Compare(a.type.Name, b.type.Name);
    }

    private void PrintObjectStats()
    {
        Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Object));

        Dictionary<System.Type, TypeEntry> type_entries = new Dictionary<System.Type, TypeEntry>();

        foreach (Object o in objects)
        {
            System.Type t = o.GetType();

            if (type_entries.ContainsKey(t))
            {
                TypeEntry te = type_entries[t];
                te.count++;
            }
            else
            {
                type_entries[t] = new TypeEntry(t, 1);
            }
        }

        List<TypeEntry> print_type_list = new List<TypeEntry>();
        print_type_list.AddRange(type_entries.Values);

        // Sorted by type name so the log comes out alphabetical.
        print_type_list.Sort(TypeEntrySort);

        string printstring = string.Empty;
        foreach (TypeEntry te in print_type_list)
        {
            printstring += te.type.Name + " " + te.count + "\n";
        }

        Util.DebugLog(printstring);
    }
}
