/*
 * Runs the account screen: it wires the login and sign-in panels' buttons to handlers, checks the
 * typed fields, and checks or creates accounts against per-account save files. Login needs an
 * existing save path and a stored UserInfo whose hash matches a PBKDF2 hash of the typed password.
 * Sign-in needs that path to be absent and builds a new UserInfo with such a hash. Success stores
 * the UserInfo in GameDataMng and hands off to the loading panel; failures are only logged.
 */
using UnityEngine;
using LitJson;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts.Account
{
class Loading : MonoBehaviour 
{
	public GameObject	uiLoadingPanel;

	public GameObject signinPanel;
	public GameObject loginPanel;

	/// <summary>
	/// The _l suffix marks the login panel's inputs and _s the sign-in panel's; both panels use the
	/// same child names, so only the suffix keeps them apart.
	/// </summary>
	UIInput accountInput_l;
	UIInput passInput_l;

	UIInput accountInput_s;
	UIInput passInput_s;
	UIInput confirmInput;

	/// <summary>
	/// Widgets are found by child name under each panel, so renaming a child in the scene breaks
	/// this wiring.
	/// </summary>
	void Start()
	{
		GameObject loginButton = GenericHelper.FindChildByName(loginPanel, "btnEnter");
		GameObject quickLoginButton = GenericHelper.FindChildByName(loginPanel, "btnQuick");
		GameObject register = GenericHelper.FindChildByName(loginPanel, "btnToRegister");
		GameObject accountInput_ll = GenericHelper.FindChildByName(loginPanel, "inputAccount");
		GameObject passInput_ll = GenericHelper.FindChildByName(loginPanel, "inputPass");

		GameObject signinButton = GenericHelper.FindChildByName(signinPanel, "btnRegister");
		GameObject loginGameButton = GenericHelper.FindChildByName(signinPanel, "btnReturn");
		GameObject accountInput_ss = GenericHelper.FindChildByName(signinPanel, "inputAccount");
		GameObject passInput_ss = GenericHelper.FindChildByName(signinPanel, "inputPass");
		GameObject confirmInput_s = GenericHelper.FindChildByName(signinPanel, "inputConfirm");

		accountInput_l = accountInput_ll.GetComponent<UIInput>();
		passInput_l = passInput_ll.GetComponent<UIInput>();
		accountInput_s = accountInput_ss.GetComponent<UIInput>();
		passInput_s = passInput_ss.GetComponent<UIInput>();
		confirmInput = confirmInput_s.GetComponent<UIInput>();

		UIEventListener.Get(loginButton).onClick = delegate(GameObject go) {
			Login(accountInput_l.value, passInput_l.value);
		};
		
		UIEventListener.Get(quickLoginButton).onClick = delegate(GameObject go) {
			LoginQuick();
		};
		
		UIEventListener.Get(register).onClick = delegate(GameObject gp) {
			ChangeToSignIn();
		};
		
		UIEventListener.Get(signinButton).onClick = delegate(GameObject go) {
			Signin(accountInput_s.value, passInput_s.value, confirmInput.value);
		};
		
		UIEventListener.Get(loginGameButton).onClick = delegate(GameObject go) {
			ChangeToLogin();
		};
		
		
		passInput_l.inputType = UIInput.InputType.Password;
		passInput_s.inputType = UIInput.InputType.Password;
		confirmInput.inputType = UIInput.InputType.Password;
	}

	/// <summary>
	/// Null and empty both fail these checks, but a whitespace-only account or password passes
	/// them.
	/// </summary>
	void Login(string account, string pass)
	{
		if(string.IsNullOrEmpty(account))
		{
			Debug.LogError("请输入账号");
			return;
		}
		
		if(string.IsNullOrEmpty(pass))
		{
			Debug.LogError("请输入密码");
			return;
		}

		LoginCallback(account, pass);
	}
	
	void LoginQuick()
	{

	}

	void Signin(string account, string pass, string confirm)
	{
		if(string.IsNullOrEmpty(account))
		{
			Debug.LogError("请输入账号");
			return;
		}
		
		if(string.IsNullOrEmpty(pass))
		{
			Debug.LogError("请输入密码");
			return;
		}
		
		if(string.IsNullOrEmpty(confirm))
		{
			Debug.LogError("请确认密码");
			return;
		}
		
		// Ordinal, case-sensitive comparison, so "abc" and "ABC" do not match.
		if(pass != confirm)
		{
			Debug.LogError("密码不匹配");
			return;	
		}

		SignInCallback(account, pass);
	}

	/// <summary>
	/// Clears the sign-in fields each time that panel opens; the login fields keep what was typed.
	/// </summary>
	void ChangeToSignIn()
	{
		accountInput_s.value = string.Empty;
		passInput_s.value = string.Empty;
		confirmInput.value = string.Empty;

		signinPanel.SetActive(true);
		loginPanel.SetActive(false);
	}

	void ChangeToLogin()
	{
		loginPanel.SetActive(true);
		signinPanel.SetActive(false);
	}

	/// <summary>
	/// The account file must exist before UserInfo is loaded; GameDataMng.UserInfo is set only
	/// after the hashes match, so a failed attempt leaves it unchanged.
	/// </summary>
	void LoginCallback(string account, string pass)
	{
		string path = GameSaveLoadMng.getSavePath(Utility.GetAccountPath(account));
		if(!File.Exists(path))
		{
			Debug.LogError("账号不存在");
			return;
		}

		UserInfo userInfo = UserInfo.Load(account);
		if(userInfo.PasswordHash != HashPassword(account, pass))
		{
			Debug.LogError("用户名密码不一致");
			return;
		}
		GameDataMng.UserInfo = userInfo;

		LoginGame(account, pass);
	}
	
	/// <summary>
	/// Only a "result" of "Succeed" enters the game; otherwise error "2" is logged, and any other
	/// code or a missing "error" key ends silently.
	/// </summary>
	void LoginCallback(LitJson.JsonData msg)
	{
		string result = (string)msg["result"];
		if(result == "Succeed")
		{
			LoginGame(msg);
		}
		else
		{
			if(msg.ContainsKey("error"))
			{
				string error = (string)msg["error"];
				if(error == "2")
				{
					Debug.LogError("用户名密码不一致");
					return;
				}
			}
		}
	}
	
	void SignInCallback(string account, string pass)
	{
		string path = GameSaveLoadMng.getSavePath(Utility.GetAccountPath(account));
		if(File.Exists(path))
		{
			Debug.LogError("账号已存在");
			return;
		}

		// The new UserInfo exists only in memory here; nothing in this method writes the account
		// file.
		GameDataMng.UserInfo = new UserInfo(account);
		GameDataMng.UserInfo.PasswordHash = HashPassword(account, pass);
		LoginGame(account, pass);
	}

	// The account keeps only a PBKDF2 hash of its password, salted with the account name.
	static string HashPassword(string account, string pass)
	{
		byte[] salt = Encoding.UTF8.GetBytes("account:" + account);
		// 32 bytes derived over 10000 iterations encode to a 44-character Base64 string, which
		// LoginCallback compares with the stored PasswordHash.
		return System.Convert.ToBase64String(new Rfc2898DeriveBytes(pass, salt, 10000).GetBytes(32));
	}
	
	void SignInCallback(LitJson.JsonData msg)
	{
		string result = (string)msg["result"];
		if(result == "Succeed")
		{
			LoginGame(msg);
		}
		else
		{
			if(msg.ContainsKey("error"))
			{
				string error = (string)msg["error"];
				if(error == "1")
				{
					Debug.LogError("账号已存在");
					return;
				}
				else if(error == "2")
				{
					Debug.LogError("账号不符合规则");
					return;
				}
			}
		}
	}
	
	void LoginGame(LitJson.JsonData msg)
	{
		string account = (string)msg["account"];
		string pass = (string)msg["pass"];
		uiLoadingPanel.SetActive(true);
		gameObject.SetActive(false);
		UILoading ui = uiLoadingPanel.GetComponent<UILoading>();
		ui.ToDailyReward();
	}

	void LoginGame(string account, string pass)
	{
		// Shows the loading panel, deactivates this screen, then starts the daily reward flow on
		// the panel's UILoading component.
		uiLoadingPanel.SetActive(true);
		gameObject.SetActive(false);
		UILoading ui = uiLoadingPanel.GetComponent<UILoading>();
		ui.ToDailyReward();
	}
}
}
