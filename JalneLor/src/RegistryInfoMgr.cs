/*
 * Loads an XML description of registry key groups, keeps an in-memory table of group name to value
 * name to value, and moves that table to and from the registry. The constructor deserializes the
 * description and builds the table with every value set to null. GetDataFromRegedit() then fills
 * it from the registry key given to the constructor, GetValue and SetValue read and change it, and
 * SetDataToRegedit() writes the non-null values back. Each group's path is RootPath followed by
 * its KeyPath. The overloads taking a registry key, path and name read or write one value
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Linq.Expressions;


namespace JalneLor
{
    [XmlRoot("Brother")]
    public class RegInfoMgr
    {
        [XmlElement("RegInfo")]
        public RegInfo RegInfo = new RegInfo();
    }

    public class RegInfo
    {
        [XmlAttribute]
        public string RootPath = string.Empty;
        [XmlElement("KeyGroup")]
        public List<KeyGroup> KeyGroupList = new List<KeyGroup>();
    }

    public class KeyGroup
    {
        [XmlAttribute]
        public string Name = string.Empty;
        [XmlAttribute]
        public string KeyPath = string.Empty;
        /// <summary>
        /// This has no XmlElement attribute, so the serializer reads it as one KeyNameList element
        /// whose child string elements are the names; an empty list means the names are taken from
        /// the registry.
        /// </summary>
        public List<string> KeyNameList = new List<string>();
    }

    public class RegistryInfoMgr
    {
        /// <summary>
        /// Maps group name to value name to the last known value; null means not read yet, absent
        /// from the registry or never set.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> registryInfo;
        private RegInfo regInfo;
        private RegistryKey registryKey;

        public RegistryInfoMgr(string pathRegistryInfo, RegistryKey _registryKey)
        {
            // Any failure is swallowed, including a duplicate group or value name; registryKey is
            // then left null, so the bulk read and write return false.
            try
            {
                RegInfoMgr tmpReadMgr = null;
                if (!XMLReader.GetConfigData<RegInfoMgr>(pathRegistryInfo, ref tmpReadMgr))
                {
                    throw new Exception();
                }

                regInfo = tmpReadMgr.RegInfo;
                if (!InitializeRegistryInfoDictionary())
                {
                    throw new Exception();
                }

                registryKey = _registryKey;
            }
            catch (Exception)
            {
            }
        }

        private bool InitializeRegistryInfoDictionary()
        {
            if (regInfo == null)
            {
                return false;
            }

            registryInfo = new Dictionary<string, Dictionary<string, object>>() { };
            if (registryInfo == null)
            {
                return false;
            }

            foreach (KeyGroup keyGroup in regInfo.KeyGroupList)
            {
                var name = keyGroup.Name;
                // Add throws on a repeated group name, and the Add below throws on a repeated
                // value name within a group.
                registryInfo.Add(name, new Dictionary<string, object>() { });
                if (keyGroup.KeyNameList.Count == 0)
                {
                    // This uses the current-user hive rather than the key passed to the
                    // constructor, and creates the subkey if it is absent; the value names found
                    // there become the group's list.
                    var tmpKey = Registry.CurrentUser.CreateSubKey(
                                 regInfo.RootPath + keyGroup.KeyPath,
                                 RegistryKeyPermissionCheck.ReadSubTree);
                    if (tmpKey != null)
                    {
                        keyGroup.KeyNameList.AddRange(tmpKey.GetValueNames());
                        tmpKey.Close();
                    }
                }

                foreach (var keyName in keyGroup.KeyNameList)
                {
                    if (registryInfo[name] != null)
                    {
                        registryInfo[name].Add(keyName, null);
                    }
                }
            }

            return true;
        }

        public bool GetDataFromRegedit()
        {
            if (regInfo == null || registryKey == null)
            {
                return false;
            }

            foreach (KeyGroup keyGroup in regInfo.KeyGroupList)
            {
                var name = keyGroup.Name;
                var path = regInfo.RootPath + keyGroup.KeyPath;
                // A missing subkey is skipped and its entries keep their values; a value absent
                // from an existing subkey is stored as null.
                var regdit = registryKey.OpenSubKey(path, true);

                if (regdit != null)
                {
                    foreach (var keyName in keyGroup.KeyNameList)
                    {
                        if (registryInfo[name] != null)
                        {
                            registryInfo[name][keyName] = regdit.GetValue(keyName);
                        }
                    }

                    regdit.Close();
                }
            }

            return true;
        }

        public object GetDataFromRegedit(RegistryKey registrykey, string path, string key)
        {
            if (registrykey == null)
            {
                return null;
            }

            object result = null;
            try
            {
                var regdit = registrykey.OpenSubKey(path);
                if (regdit != null)
                {
                    result = regdit.GetValue(key);
                    regdit.Close();
                }
            }
            catch { }

            return result;
        }

        public bool SetDataToRegedit(RegistryKey registrykey, string path, string key, object value)
        {
            if (registrykey == null)
            {
                return false;
            }
            try
            {
                var regdit = registrykey.OpenSubKey(path, true);
                if (regdit == null)
                {
                    regdit = registrykey.CreateSubKey(path);
                }
                if (regdit != null)
                {
                    regdit.SetValue(key, value);
                    regdit.Close();
                }
            }
            catch { }

            // Returns true whenever a key was given, even if opening, creating or writing threw.
            return true;
        }

        public bool SetDataToRegedit()
        {
            if (regInfo == null || registryKey == null)
            {
                return false;
            }

            foreach (KeyGroup keyGroup in regInfo.KeyGroupList)
            {
                var name = keyGroup.Name;
                var path = regInfo.RootPath + keyGroup.KeyPath;
                var regdit = registryKey.OpenSubKey(path, true);

                if (regdit == null)
                {
                    regdit = registryKey.CreateSubKey(path);
                }

                if (regdit != null)
                {
                    foreach (var keyName in keyGroup.KeyNameList)
                    {
                        // Null entries are skipped, so values never read or set are neither
                        // written nor deleted.
                        if (registryInfo[name] != null && registryInfo[name][keyName] != null)
                        {
                            regdit.SetValue(keyName, registryInfo[name][keyName]);
                        }
                    }

                    regdit.Close();
                }
            }

            return true;
        }

        public T GetValue<T>(string groupName, string key, T defValue)
        {
            var result = defValue;
            try
            {
                // A missing group or key, or a stored value of another type, throws and is caught,
                // giving defValue. For example, a DWORD value comes back as int, so GetValue<long>
                // returns defValue.
                if (registryInfo[groupName][key] != null)
                {
                    result = (T)registryInfo[groupName][key];
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public void SetValue<T>(string groupName, string key, T value, bool saveToRegedit = false)
        {
            // An unknown group name throws here; an unknown key in a known group is added to the
            // table.
            registryInfo[groupName][key] = value;
            if (saveToRegedit)
            {
                foreach (KeyGroup keyGroup in regInfo.KeyGroupList)
                {
                    if (keyGroup.Name == groupName)
                    {
                        // Writes this single value at once through the constructor's registry key;
                        // if that key is null, nothing is written.
                        SetDataToRegedit(registryKey, regInfo.RootPath + keyGroup.KeyPath, key, value);
                        break;
                    }
                }
            }
        }
    }
}
