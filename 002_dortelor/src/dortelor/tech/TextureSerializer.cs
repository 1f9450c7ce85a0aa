using UnityEngine;

namespace dortelor.tech
{
	/// <summary>
	/// Stores a Texture2D as raw RGBA32 pixels after a header. Only the top mip level is stored.
	/// </summary>
	public static class TextureSerializer
	{
		/*! Texture version number. */
		public const ushort VersionNumber = 1;


        /*
         *	Calculates the size of a texture, in bytes.
         * 
         *  Const: tex != null
         * 
         *	@param tex Texture to calculate the size of
		 *  @return Size of the texture, in bytes
		 */
        public static uint CalculateSizeInBytes(Texture2D tex)
        {
			// Start with the header
            uint sizeInBytes = 12;

			// Take the U * V * 4 bytes into account
            sizeInBytes += (uint)( 4 * tex.width * tex.height );

			// Return the size
			return sizeInBytes;
        }



		/*
		 * 	Writes a texture to a byte array.
		 *
		 *  @param tex Texture to write
		 *  @param bytes Byte array to write to
		 */
		public static void WriteTexture(Texture2D tex, byte[] bytes)
		{
			// Initialize a binary buffer.
            BinaryRW buf = new BinaryRW(bytes);

			// Sample texture parameters in
			ushort width = (ushort) tex.width;
			ushort height = (ushort) tex.height;
			// TextureFormat and mipmapCount are cast to a byte, so values above 255 wrap. ReadMesh
			// compares them against the target texture.
			byte format = (byte) tex.format;
			byte mipMapCount = (byte) tex.mipmapCount;

			// Write the header
			buf.Write(VersionNumber);
			buf.Write(width);
			buf.Write(height);
			buf.Write(format);
			buf.Write(mipMapCount);

			// Write the pixels
			Color32[] pixels = tex.GetPixels32(0);
			int pixelCount = pixels.Length;
			// An int pixel count sits between the header and the pixels, which brings the fixed
			// part to 12 bytes, matching CalculateSizeInBytes.
			buf.Write(pixelCount);

			// Write out all the pixels
			for (int i = 0; i < pixelCount; ++i)
			{
				Color32 col = pixels[i];
				buf.Write(col.r);
				buf.Write(col.g);
				buf.Write(col.b);
				buf.Write(col.a);
			}

            buf.Close();
		}
		
		
		/*
		 * 	Reads a texture from a byte array.
		 * 
		 *  @param tex Texture to write to
		 *  @param bytes Byte array to parse
		 *  @return Whether or not reading the texture was succesful 
		 */
		public static bool ReadMesh(byte[] bytes, Texture2D tex)
		{
			bool retVal = false;

			// Initialize a binary buffer
            BinaryRW buf = new BinaryRW(bytes);

			// Read in the header
			ushort versionNumber = buf.ReadUInt16();
			int width = buf.ReadUInt16();
			int height = buf.ReadUInt16();
			TextureFormat format = (TextureFormat) buf.ReadByte();
			int mipMapCount = buf.ReadByte();

			// The header must match the target texture exactly. A mismatch leaves the texture
			// unchanged and returns false.
			if (versionNumber == VersionNumber && width == tex.width && height == tex.height && format == tex.format && mipMapCount == tex.mipmapCount)
			{
				// Read in the pixels
				int pixelCount = buf.ReadInt32();
				Color32[] pixels = new Color32[pixelCount];

				for (int i = 0; i < pixelCount; ++i)
				{
					byte r = buf.ReadByte();
					byte g = buf.ReadByte();
					byte b = buf.ReadByte();
					byte a = buf.ReadByte();

					pixels[i] = new Color32(r, g, b, a);
				}

				tex.SetPixels32(pixels);
				// Apply uploads the new pixels. Without it, the CPU-side changes are not shown.
				tex.Apply();
				retVal = true;
			}

			return retVal;
		}
	} // class TextureSerializer

} // namespace dortelor.tech
