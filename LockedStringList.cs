/*
 * Keeps a list of strings behind one lock object and writes changes to a file through its store
 * and codec fields. RemoveAt and ClearAll save at once and reload the file when the save fails,
 * bringing memory back in line with disk. SetState and ClearInMemory change memory only. Count,
 * enumeration and the joined text each take the lock for their own snapshot. As a
 * MarshalByRefObject, it can be used by reference across application domains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

internal partial class LockedStringList : MarshalByRefObject, IStringStore, IEnumerable
{
    /// <summary>
    /// Save and Load compare it with StringDecoder.Decode("") and return false without touching
    /// disk when they match.
    /// </summary>
    private string fileName;
    /// <summary>
    /// Every member here locks this object. Save and Load lock it again when called from RemoveAt
    /// or ClearAll, which works because Monitor locks are reentrant on the same thread.
    /// </summary>
    private object syncRoot;

    ///////////////////////////////////////////////////////////////////////
    //RemoveAt
    ///////////////////////////////////////////////////////////////////////
    public bool RemoveAt(int index)
    {
        bool bResult = false;

        lock (syncRoot)
        {
            // An out-of-range index returns false and nothing is saved.
            if (index >= 0 && index < items.Count)
            {
                try
                {
                    items.RemoveAt(index);
                    // The item is removed before saving, so on a failed save the list stays one
                    // short until Load reads the file back.
                    bResult = Save();

                    if (!bResult)
                    {
                        // Load's own result is ignored, so RemoveAt returns false whether or not
                        // the reload worked.
                        Load();
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    bResult = false;
                }
            }
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //ClearAll
    ///////////////////////////////////////////////////////////////////////
    public bool ClearAll()
    {
        bool bResult = false;

        lock (syncRoot)
        {
            // Cleared before saving, as in RemoveAt, so a failed save is undone only by the reload
            // below.
            items.Clear();
            bResult = Save();

            if (!bResult)
            {
                Load();
            }
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //ClearInMemory
    ///////////////////////////////////////////////////////////////////////
    public void ClearInMemory()
    {
        lock (syncRoot)
        {
            items.Clear();
        }
    }

    ///////////////////////////////////////////////////////////////////////
    //SetState
    ///////////////////////////////////////////////////////////////////////
    public bool SetState(int index, bool selected)
    {
        bool bResult = false;

        lock (syncRoot)
        {
            if (index >= 0 && index < items.Count)
            {
                // Passes 1 for selected and 0 otherwise. Nothing is saved here, so the change
                // reaches the file only with a later Save.
                items[index].SetState((selected)?1:0);
                bResult = true;
            }
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //Save
    ///////////////////////////////////////////////////////////////////////
    public bool Save()
    {
        bool bResult;

        lock (syncRoot)
        {
            if (fileName == StringDecoder.Decode(""))
            {
                bResult = false;
            }
            else
            {
                // A file that could not be written is kept and the result is false, so RemoveAt
                // and ClearAll reload it. Load deletes it there if the failed write left it
                // unreadable, so a stale copy is not read back later.
                bResult = store.TrySaveCollection(items, codec, fileName, false);
            }
        }

        return bResult;
    }

    ///////////////////////////////////////////////////////////////////////
    //Load
    ///////////////////////////////////////////////////////////////////////
    public bool Load()
    {
        bool bResult;

        lock (syncRoot)
        {
            if (fileName == StringDecoder.Decode(""))
            {
                bResult = false;
            }
            else
            {
                // A file that cannot be read or decoded is deleted and Load still returns true, so
                // false comes only from the file name check. A missing file makes
                // TryLoadCollection rethrow FileNotFoundException, which passes out of Load.
                if (!store.TryLoadCollection(items, codec, fileName, false))
                {
                    File.Delete(fileName);
                }

                bResult = true;
            }
        }

        return bResult;
    }

    //IEnumerable implementation
    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
        IEnumerator ienum;
        lock (syncRoot)
        {
            // Iteration happens after the lock is released, so it runs over a copy taken here.
            ienum = new List<string>(items).GetEnumerator();
        }

        return ienum;
    }

    #endregion
    
    //properties
    #region Public Properties

    public int Count
    {
        get
        {
            int iCount;
            lock (syncRoot)
            {
                iCount = items.Count;
            }

            return iCount;
        }
    }

    public string DbToClientStr
    {
        get
        {
            string sResult;

            lock (syncRoot)
            {
                string s;

                // When JoinItems reports failure, the property gives the Decode("") value instead
                // of throwing.
                if (codec.JoinItems(items, out s))
                {
                    sResult = s;
                }
                else
                {
                    sResult = StringDecoder.Decode("");
                }
            }

            return sResult;
        }
    }

    #endregion
}
