/*
 * Downloads a photo from a URL and shows it as the board item's avatar.
 */
using System.Collections;
using UnityEngine;

public partial class BoardItem {
    IEnumerator UpdateProfilePhoto(string url) {
        using (WWW www = new WWW(url)) {
            yield return www;
            if (www.error == null) {
                // Only the bottom-left 50 by 50 pixels become the sprite.
                this.avatarImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f), 100);
            }
        }
    }
}
