/*
 * Loads an image from a URL onto a UITexture on the same GameObject, keeping a copy under the
 * temporary cache path. Load uses the cached file when it exists, or else downloads the image,
 * saves it on success and calls the start and finish hooks around the download. The texture is
 * then wrapped in a new material. Subclasses can override the path, the texture handling and the
 * hooks.
 */
using UnityEngine;
using System.Collections;
using System.IO;


public class WWWImage : MonoBehaviour
{
    private Material m_material;

    public void LoadImageFromCacheOrDownload(string url)
    {
      StartCoroutine(Load(url));
    }

    IEnumerator Load(string url)
    {
      System.Uri u = new System.Uri(url);
      string localFilePath = GetFilePath(url);

      WWW www;
      // A zero-length file counts as missing, so an empty cached file is downloaded again.
      if (!File.Exists(localFilePath) || new FileInfo(localFilePath).Length <= 0)
      {
        DownloadStarted();

        www = new WWW(url);
        yield return www;

        //write file
        if (www.error == null)
        {
          // The file is written only when the download has no error, so a failure leaves nothing
          // cached.
          FileStream fs = new FileStream(localFilePath, FileMode.Create);
          byte[] data = www.bytes;
          fs.Write(data, 0, data.Length);
          fs.Close();
        }

        // Runs whether or not the download succeeded.
        DownloadFinished();
      }
      else
      {
        www = new WWW("file:///" + localFilePath);
        yield return www;
      }

      if (www.error == null)
      {
        SetTexture(www.texture);
      }

      www.Dispose();
      www = null;
    }

    protected virtual string GetFilePath(string url)
    {
      // The file name comes from CryptoTools.SuperFastHash64 of the URL, and the extension is
      // ".png" whatever the content.
      return Application.temporaryCachePath + "/" + CryptoTools.SuperFastHash64(url) + ".png";
    }

    protected virtual void SetTexture(Texture tex)
    {
      UITexture uiTexture = GetComponent<UITexture>();
      if (uiTexture == null || tex == null)
      {
        Debug.LogWarning(name + " need UITexture in the same GameObject or tex is null");
        return;
      }

      string shaderName = uiTexture.shader.name;
      // A new material is made on each call, using the UITexture's current shader; the one made by
      // the call before goes, with its texture.
      Material mat = new Material(Shader.Find(shaderName));
      mat.SetTexture("_MainTex", tex);

      if (m_material != null)
      {
        Destroy(m_material.mainTexture);
        Destroy(m_material);
      }
      m_material = mat;
      uiTexture.material = mat;
    }

    protected virtual void DownloadStarted()
    {
    }

    protected virtual void DownloadFinished()
    {
    }
}
