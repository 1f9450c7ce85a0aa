/*
 * Opens the app's Facebook page when the like button is clicked.
 */
using UnityEngine;
using SportsData;

public class ModalDialog_FacebookLike : UI_Custom_Modal_Dialog {

    public void OnClickLikeButton()
    {
        HHFacebook.Instance().GoToAppPage();
    }

}
