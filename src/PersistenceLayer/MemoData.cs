using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Xml;
using Alchemy.Helpers;
namespace PersistenceLayer
{
    /// <summary>
    /// Serialized with "Memos" as the root element and each item as a "Memo" element.
    /// </summary>
    [XmlRoot("Memos")]
    public class MemoData
    {
        [XmlIgnore]
        private string noMemoText = "";
        /// <summary>
        /// Default ctor 
        /// </summary>
        public MemoData()
        {
            memos = new List<Memo>();
        }
        [XmlIgnore]
        private List<Memo> memos;
        /// <summary>
        /// A list of memos
        /// </summary>
        [XmlElement("Memo")]
        public List<Memo> Memos
        {
            set { memos = value; }
            get { return memos; }
        }
        /// <summary>
        /// Adds a memo to the list
        /// </summary>
        public void AddMemo(string memoText)
        {
            // Today is taken as the UTC calendar day, not the local one.
            var date = DateTime.UtcNow.Date;
            AddMemo(memoText, date);
        }
        /// <summary>
        /// Adds a memo to the list
        /// </summary>
        public void AddMemo(string memoText, DateTime date)
        {
            Memo m = null;
            // Matching is by day only, so a date keeps at most one memo; a second add for that day
            // replaces the text.
            List<Memo> temp = memos.Where(memo => memo.Date == date.Date).ToList();
            if (temp.Count == 0)
            {
                m = new Memo();
                m.Text = memoText;
                // Only the day is stored, so day lookups find the memo and later adds replace it.
                m.Date = date.Date;
                memos.Add(m);
            }
            else
            {
                m = temp[0];
                m.Text = memoText;
                m.Date = date.Date;
            }
        }
        /// <summary>
        /// gets the text of the memo today's date
        /// </summary>
        public string GetMemoText()
        {

            try
            {
                // First throws when today has no memo; that case and a null Text both return
                // noMemoText.
                return memos.Where(m => m.Date == DateTime.UtcNow.Date).First().Text ?? noMemoText;
            }
            catch
            {
                return noMemoText;
            }

        }
        /// <summary>
        /// gets the text of the memo for the given date
        /// </summary>
        public string GetMemoText(DateTime date)
        {

            try
            {
                // Finds only memos whose stored Date is exactly midnight of the given day.
                return memos.Where(m => m.Date == date.Date).First().Text ?? noMemoText;
            }
            catch
            {
                return noMemoText;
            }

        }
        /// <summary>
        /// sets the memo for today's date
        /// </summary>
        public void SetMemoText(string text)
        {
            try
            {
                // Does nothing if today has no memo; it never creates one.
                var m = memos.Where(memo => memo.Date == DateTime.UtcNow.Date).First();
                m.Text = text;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the memo text for the given date
        /// </summary>
        public void SetMemoText(DateTime date, string text)
        {

            try
            {
                Memo m = memos.Where(memo => memo.Date == date.Date).First();
                m.Text = text;
            }
            catch
            {
            }
        }
        /// <summary>
        /// gets the list of memos
        /// </summary>
        public List<Memo> GetMemos()
        {
            try
            {
                // Returns the live list, so caller changes alter this object's memos.
                return memos;
            }
            catch { return null; }
        }
        /// <summary>
        /// Gets memos on or after the given date
        /// </summary>
        public List<Memo> GetMemosAfterDate(DateTime date)
        {
            try
            {
                // The full DateTime is compared, so a memo at the exact given time is included.
                return memos.Where(m => m.Date >= date).ToList();
            }
            catch { return null; }
        }
        /// <summary>
        /// gets a list of memos for the given date
        /// </summary>
        public List<Memo> GetMemos(DateTime date)
        {
            try
            {
                // Exact DateTime equality, time included, unlike the day-only matching in
                // GetMemoText.
                return memos.Where(m => m.Date == date).ToList();
            }
            catch { return null; }
        }
        /// <summary>
        /// gets a list of memos within a given date range
        /// </summary>
        public List<Memo> GetMemos(DateTime beginDate, DateTime endDate)
        {
            try
            {
                // Both ends are inclusive.
                return memos.Where(m => m.Date >= beginDate && m.Date <= endDate).ToList<Memo>();
            }
            catch { return null; }
        }
        /// <summary>
        /// Clears all memos
        /// </summary>
        public void ClearMemos()
        {
            // Lists already returned by GetMemos keep the old items.
            memos = new List<Memo>();
        }
    }
}
