// Stands in for the cloud-save client's sign-in screen: an e-mail and a password, then the controller's sign-in.
using UnityEngine;

public class CloudSave_SignInScreen : MonoBehaviour
{
	public MUI_InputText email;
	public MUI_InputText password;

	public virtual void SignIn()
	{
		gameObject.SetActive(false);
		CloudSave_Controller.Instance.SignIn(email.text, password.text);
	}
}
