using System.Collections.Generic;
using UnityEngine;

public class TexturePooling
{
	/// <summary>
	/// Floor for the pool capacity; a smaller value passed to the constructor is raised to this.
	/// </summary>
	public const int POOL_MIN_CAPACITY = 12582912;

	private Dictionary<string, TextureInfo> m_texInfoList;
	private int m_poolSize;
	private int m_poolCapacity;

	public TexturePooling(int poolCapacity)
	{
		m_poolCapacity = poolCapacity;
		if (m_poolCapacity < POOL_MIN_CAPACITY)
		{
			m_poolCapacity = POOL_MIN_CAPACITY;
		}
		m_texInfoList = new Dictionary<string, TextureInfo>();
		m_poolSize = 0;
	}

	public void AddTexture(string id, Texture2D tex)
	{
		TextureInfo info = null;
		int texSize = GetTextureSize(tex);
		if (m_texInfoList.TryGetValue(id, out info))
		{
			// Replacing a texture under an existing id subtracts the old size before adding the
			// new one so m_poolSize stays the sum of held textures.
			m_poolSize -= GetTextureSize(info.tex);
			info.tex = tex;
			m_poolSize += texSize;
		}

		if (info == null)
		{
			info = new TextureInfo();
			info.id = id;
			info.tex = tex;
			info.cacheTime = Time.time;
			m_texInfoList.Add(id, info);
			m_poolSize += texSize;
		}
		else
		{
			info.tex = tex;
		}

		// Shrinking starts once the total reaches capacity, not only when it exceeds it.
		if (m_poolSize >= m_poolCapacity)
		{
			ShrinkPool(texSize);
		}
	}

	public Texture2D GetTexture2D(string id)
	{
		Texture2D tex = null;
		TextureInfo info = null;
		m_texInfoList.TryGetValue(id, out info);
		if (info != null)
		{
			tex = info.tex;
			info.UpdateCacheMeta();
		}
		return tex;
	}

	public void Clear()
    {
        // Clear unloads every held texture, whereas eviction in ShrinkPool does not.
        foreach (KeyValuePair<string, TextureInfo> pair in m_texInfoList)
        {
            if (pair.Value.tex != null)
            {
                ExtraResourcesLoader.UnloadAsset(pair.Value.tex);
            }
        }

		m_texInfoList.Clear();
		m_poolSize = 0;
	}

	private void ShrinkPool(int requireSize)
	{
		// Entries are dropped until the pool fits in capacity minus the incoming size; if the
		// incoming size exceeds capacity the target is 0 and the whole pool may be emptied,
		// including the texture just added.
		int shrinkSize = Mathf.Max(m_poolCapacity - requireSize, 0);
		List<TextureInfo> sortedList = new List<TextureInfo>();
		foreach (KeyValuePair<string, TextureInfo> pair in m_texInfoList)
		{
			sortedList.Add(pair.Value);
		}
		// Ascending by average re-access interval, so the end of the list holds entries fetched
		// least often; eviction takes from the end first.
		sortedList.Sort((x, y) => x.avgCacheTime.CompareTo(y.avgCacheTime));

		while (m_poolSize > shrinkSize)
		{
			if (sortedList.Count == 0)
			{
				break;
			}
			// Eviction only removes the entry from the map and does not unload the texture, unlike
			// Clear.
			TextureInfo info = sortedList[sortedList.Count - 1];
			sortedList.RemoveAt(sortedList.Count - 1);
			int texSize = GetTextureSize(info.tex);
			m_poolSize -= texSize;

			m_texInfoList.Remove(info.id);
		}
	}

	//http://forum.unity3d.com/threads/calculating-the-real-size-in-bytes-of-a-texture2d-asset-in-memory.218992/
	private int GetTextureSize(Texture2D tex)
	{
		// A null texture counts as zero so replaced or evicted empty entries never skew the total.
		if (tex == null)
		{
			return 0;
		}

		// Width times height; each case scales this pixel count by the format's cost per pixel,
		// and anything unlisted falls back to the same factor as 32-bit formats.
		int size = tex.width * tex.height;
		switch (tex.format)
		{
			case TextureFormat.Alpha8:          // 8 bits per pixel (no color channel)
				return size << 3;

			case TextureFormat.ARGB4444:        // 16 bits per pixel
				return size << 4;

			case TextureFormat.RGB24:              // 24 bits per pixel
				return size * 24;

			case TextureFormat.ARGB32:           // 32 bits per pixel
				return size << 5;

			case TextureFormat.RGB565:             // 16 bits per pixel. R and B channels have 5 bits each, and G has 6.
				return size << 4;

			case TextureFormat.DXT1:            // Compressed color texture format.
				return size << 3;

			case TextureFormat.DXT5:        // Compressed color with alpha channel texture format.
				return size * 32 / 6;

			case TextureFormat.BGRA32:              // Format returned by iPhone camera
				return size << 5;

			case TextureFormat.PVRTC_RGB2:      // PowerVR (iOS) 2 bits/pixel compressed color texture format.
				return size << 1;

			case TextureFormat.PVRTC_RGBA2:         // PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
				return size << 1;

			case TextureFormat.PVRTC_RGB4:          // PowerVR (iOS) 4 bits/pixel compressed color texture format.
				return size << 2;

			case TextureFormat.PVRTC_RGBA4:             // PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
				return size << 2;

			case TextureFormat.ETC_RGB4:            // ETC (GLES2.0) 4 bits/pixel compressed RGB texture format.
				return size << 2;

			case TextureFormat.ATC_RGB4:            // ATC (ATITC) 4 bits/pixel compressed RGB texture format.
				return size << 2;

			case TextureFormat.ATC_RGBA8:           // ATC (ATITC) 8 bits/pixel compressed RGB texture format.
				return size << 3;

			case TextureFormat.EAC_R:
				return size << 2;

			case TextureFormat.EAC_R_SIGNED:
				return size << 2;

			case TextureFormat.EAC_RG:
				return size << 3;

			case TextureFormat.EAC_RG_SIGNED:
				return size << 3;

			case TextureFormat.ETC2_RGB:
				return size << 2;

			case TextureFormat.ETC2_RGBA1:
				return size << 2;

			case TextureFormat.ETC2_RGBA8:
				return size << 3;

			case TextureFormat.ASTC_RGB_4x4:
				// ASTC counts whole blocks: a 256x256 texture at 4x4 has 65536 / 16 = 4096 blocks,
				// shifted by 7 gives 524288.
				return (size / (4 * 4)) << 7;

			case TextureFormat.ASTC_RGB_5x5:
				return (size / (5 * 5)) << 7;

			case TextureFormat.ASTC_RGB_6x6:
				return (size / (6 * 6)) << 7;

			case TextureFormat.ASTC_RGB_8x8:
				return (size / (8 * 8)) << 7;

			case TextureFormat.ASTC_RGB_10x10:
				return (size / (10 * 10)) << 7;

			case TextureFormat.ASTC_RGB_12x12:
				return (size / (12 * 12)) << 7;

			case TextureFormat.ASTC_RGBA_4x4:
				return (size / (4 * 4)) << 7;

			case TextureFormat.ASTC_RGBA_5x5:
				return (size / (5 * 5)) << 7;

			case TextureFormat.ASTC_RGBA_6x6:
				return (size / (6 * 6)) << 7;

			case TextureFormat.ASTC_RGBA_8x8:
				return (size / (8 * 8)) << 7;

			case TextureFormat.ASTC_RGBA_10x10:
				return (size / (10 * 10)) << 7;

			case TextureFormat.ASTC_RGBA_12x12:
				return (size / (12 * 12)) << 7;
		}

		//if nothing up there, just return 4 byte size
		return size << 5;
	}

	public class TextureInfo
	{
		public string id;
		public Texture2D tex;
		public float cacheTime;
		public float avgCacheTime;
		public int cnt;

		public TextureInfo()
		{
		}

		public void UpdateCacheMeta()
		{
			// Running mean of the time between accesses: with cnt 2, avg 4 and 10 seconds since
			// the last access, the new avg is (10 + 8) / 3 = 6.
			avgCacheTime = (Time.time - cacheTime + avgCacheTime * cnt) / (cnt + 1);
			cnt++;
			// Resets the reference point so the next call measures only the gap since this access.
			cacheTime = Time.time;
		}
	}
}
