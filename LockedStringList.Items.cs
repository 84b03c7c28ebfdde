/*
 * Keeps a list of strings with a file name and its own sync object, where each entry pairs its
 * text with an integer state. ItemList stores Item objects by index but shows only their texts as
 * an ICollection<string>, so the ProtectedFileStore<string> and TextListCodec created with the
 * list can work on plain strings. Adding a text makes a new Item whose state is zero. Removing by
 * text drops the first entry with that text, so duplicate texts are allowed and go one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal partial class LockedStringList
{
    private ItemList items = new ItemList();
    private ProtectedFileStore<string> store = new ProtectedFileStore<string>();
    private TextListCodec codec = new TextListCodec();

    public LockedStringList(string fileName)
    {
        this.fileName = fileName;
        // Each list gets a new object of its own, so two lists never share a sync root.
        this.syncRoot = new object();
    }

    /// <summary>
    /// One entry of the list: its text and its selected state.
    /// </summary>
    private class Item
    {
        public string Text;
        /// <summary>
        /// Zero until SetState is called, since the constructor sets only the text.
        /// </summary>
        public int State;

        public Item(string text)
        {
            this.Text = text;
        }

        public void SetState(int state)
        {
            this.State = state;
        }
    }

    /// <summary>
    /// The items by index, and a collection of their texts for the store and the codec.
    /// </summary>
    private class ItemList : ICollection<string>
    {
        private List<Item> items = new List<Item>();

        public Item this[int index]
        {
            get { return items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string text)
        {
            items.Add(new Item(text));
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(string text)
        {
            // Matches on exact string equality of the text; the state plays no part.
            return items.Exists(item => item.Text == text);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            foreach (Item item in items)
            {
                // Writes the texts in list order from arrayIndex on, so the array needs room for
                // Count entries there or the indexing throws.
                array[arrayIndex++] = item.Text;
            }
        }

        public bool Remove(string text)
        {
            // Only the first match goes: with texts a, b, a, Remove("a") leaves b, a and returns
            // true.
            int index = items.FindIndex(item => item.Text == text);
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
            return true;
        }

        public IEnumerator<string> GetEnumerator()
        {
            foreach (Item item in items)
            {
                yield return item.Text;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
