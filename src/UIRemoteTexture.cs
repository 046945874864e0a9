/*
 * Downloads an image from a URL through the HTTP manager and shows it on this object's UITexture,
 * adding one if missing, with a new material made from the given shader.
 */
using UnityEngine;
using System;

public class UIRemoteTexture : MonoBehaviour
{

    public Shader shader;

    public void downloadTexture(string _url)
    {
        HTTPManager.getInstance().doGet(_url, HTTPManager.HTTPReturnType.IMAGE, parse);
    }

    public virtual void setTexture(Texture2D _texture)
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture == null)
            texture = gameObject.AddComponent<UITexture>();

        // A fresh material on each call means textures on different objects never share one
        // material.
        texture.material = new Material(shader);
        texture.material.mainTexture = _texture;
    }

    public void destroyTexture()
    {
        UITexture texture = GetComponent<UITexture>();
        // Frees only the texture; the material made in setTexture is left in place.
        Destroy(texture.mainTexture);
    }

    public void onFailed(string _message)
    {
        Debug.Log("SET DEFAULT TEXTURE");
    }

    /// <summary>
    /// Callback for the image request, so the result is cast to Texture2D.
    /// </summary>
    public void parse(object _texture)
    {
        setTexture((Texture2D)_texture);
    }

}
