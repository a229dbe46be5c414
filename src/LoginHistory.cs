/*
 * Keeps the list of saved accounts, most recent first, as a lazily loaded singleton stored as
 * JSON. Instance loads the saved list, or starts empty, and then reconciles it with the files in
 * the account folder. SetInfo moves an account to the front and saves the list, and GetInfo
 * returns the front entry or an empty string.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Linq;
public class LoginHistory
{
    private const string fileName = "History";
    private static LoginHistory instance;
    public List<string> accounts = new List<string>();

    public static LoginHistory Instance()
    {
        if (instance == null)
        {
            instance = GameSaveLoadMng.loadStringFromFile<LoginHistory>(fileName, false) ?? new LoginHistory();
            instance.LoadAccounts();
        }
        return instance;
    }

    public string GetInfo()
    {
        if (accounts.Count > 0)
        {
            return accounts[0];
        }
        return string.Empty;
    }

    private void LoadAccounts()
    {
        string accountsPath = GameSaveLoadMng.getSavePath(Utility.GetAccountPath(string.Empty));
        if (Directory.Exists(accountsPath))
        {
            DirectoryInfo accountsFolder = new DirectoryInfo(accountsPath);
            System.IO.FileInfo[] files = accountsFolder.GetFiles();
            // Names with no matching file are removed, with i stepped back to recheck the same
            // index; files not yet listed are then appended. For example, [b, a] with files a and
            // c becomes [a, c].
            for (int i = 0; i < accounts.Count; ++i)
            {
                int j = 0;
                for (; j < files.Length; ++j)
                {
                    string name = files[j].Name;
                    if (name == accounts[i])
                    {
                        break;
                    }
                }
                if (j == files.Length)
                {
                    accounts.Remove(accounts[i]);
                    --i;
                }
            }

            for (int i = 0; i < files.Length; ++i)
            {
                string name = files[i].Name;
                if (!accounts.Contains(name))
                {
                    accounts.Add(name);
                }
            }
        }
    }

    public void SetInfo(string account)
    {
        if (accounts.Contains(account))
        {
            accounts.Remove(account);
        }
        // An account that is already listed is moved to the front, not duplicated.
        accounts.Insert(0, account);
        save();
    }

    private void save()
    {
        // Serialises the public fields through JsonMapper; the list reconciled by LoadAccounts is
        // written only when save runs.
        GameSaveLoadMng.saveStringToFile(this.ToString(), fileName);
    }

    public override string ToString()
    {
        return JsonMapper.ToJson(this);
    }
}
