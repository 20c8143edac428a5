using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;

namespace QuaraRex.ViewModels
{
    /// <summary>
    /// Groups customers that look like duplicates under a key "name, telephone, mobile".
    /// </summary>
    public class CustomerDict : ViewModel
    {
        #region Variables

        private Action<CustomerItem> Refresh;
        private Dictionary<string, List<CustomerDetail>> _customerDuplicateDict = new Dictionary<string, List<CustomerDetail>>();

        #endregion Variables

        public CustomerDict()
        {
        }

        public CustomerDict(Action<CustomerItem> refresh)
        {
            this.Refresh = refresh;
            this.ResetList();
        }

        public void ResetList()
        {
            this._customerDuplicateDict.Clear();

            foreach (var c in DatabaseFactory.Model<CustomerDetails>().Data)
            {
                AddToCustomerDictionary(c);
            }
        }

        public override void UpdateView<T>(T item)
        {
            base.UpdateView<T>(item);

            base.UpdateView();

            this.Refresh?.Invoke(item as CustomerItem);
        }

        public CustomerDetail[] GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            // Gathers every group of two or more whose name part is the given name, since Keys
            // returns only the name part.
            return this._customerDuplicateDict.Where(x => x.Value.Count > 1 && x.Key.Split(',')[0] == key).SelectMany(x => x.Value).ToArray();
        }

        public string[] Keys
        {
            get 
            {
                // Rebuilt from the database on every read, so keys reflect current data.
                ResetList();
                // Only groups holding more than one customer are returned, sorted, and cut down to
                // their name part, each name once.
                return this._customerDuplicateDict.Where(x => x.Value.Count > 1).OrderBy(x => x.Key).Select(x => { return x.Key; } ).Select(v => { return v.Split(',')[0]; }).Distinct().ToArray(); 
            }
        }

        private void AddToCustomerDictionary(CustomerDetail cust)
        {
            foreach (var custKey in this._customerDuplicateDict.Keys)
            {
                var split = custKey.Split(',');
                // A customer joins a group when its contact name is contained in the key and
                // either its telephone or its mobile matches that key's digits.
                var comparePhoneNumber = CheckPhoneNumber(split[1], cust.Telephone) || CheckPhoneNumber(split[2], cust.Mobile);

                if (custKey.Trim().Contains((cust.ContactName ?? string.Empty).Trim()) && comparePhoneNumber)
                {
                    this._customerDuplicateDict[custKey].Add(cust);
                    return; // We have found a customer so don't need to add another.
                }
            }

            // A second customer of the same name with no telephone or mobile matches no group and
            // starts none.
            var key = CreateCustomerKey(cust.ContactName, cust.Telephone, cust.Mobile);
            if (!this._customerDuplicateDict.ContainsKey(key))
                this._customerDuplicateDict.Add(key, new List<CustomerDetail> { cust });
        }

        private bool CheckPhoneNumber(string oldPhoneNumber, string newPhoneNumber)
        {
            if (string.IsNullOrEmpty(newPhoneNumber) || string.IsNullOrEmpty(oldPhoneNumber))
            {
                return false; // We haven't entered any mobile or two phone number have been provided
            }

            // Only digits are compared, so spaces and punctuation in numbers do not prevent a
            // match.
            newPhoneNumber = Regex.Replace(newPhoneNumber, "[^0-9]", "");

            if (Regex.Replace(oldPhoneNumber, "[^0-9]", "") == newPhoneNumber)
            {
                return true; // We have found the same mobile or two phone number
            }

            return false;
        }

        private string CreateCustomerKey(string name, string telephone, string mobile)
        {
            // Null parts become empty so the key always has three comma separated fields for the
            // split in AddToCustomerDictionary.
            name = string.IsNullOrEmpty(name) ? string.Empty : name;
            telephone = string.IsNullOrEmpty(telephone) ? string.Empty : telephone;
            mobile = string.IsNullOrEmpty(mobile) ? string.Empty : mobile;

            return $"{name.Trim()}, {telephone.Trim()}, {mobile.Trim()}";
        }
    }
}
