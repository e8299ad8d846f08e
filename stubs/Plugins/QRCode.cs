// Stand-ins for the QR code plug-in's encoder and decoder controllers, handing on to ZXing.Net.
// The device camera is a stand-in: while the decoder works it sees the picture that the host shows.
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode.Internal;

public class QRCodeEncodeController : MonoBehaviour
{
	public delegate void QREncodeFinished(Texture2D tex);

	public event QREncodeFinished onQREncodeFinished;

	const int Width = 512;
	public float e_EmbedLogoRatio = 0.15f;
	public Texture2D e_QRLogoTex;

	/// <summary>Encodes the text as a QR code with the logo in its middle, and raises onQREncodeFinished.</summary>
	public int Encode(string text)
	{
		BarcodeWriterPixelData writer = new BarcodeWriterPixelData {
			Format = BarcodeFormat.QR_CODE,
			Options = new EncodingOptions {
				Width = Width, Height = Width, Margin = 1,
				Hints = { { EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H } }
			}
		};
		ZXing.Rendering.PixelData data = writer.Write(text);
		Texture2D tex = new Texture2D(data.Width, data.Height) { name = "QR code" };
		Color32[] pixels = new Color32[data.Width * data.Height];
		for (int y = 0; y < data.Height; y++) {
			for (int x = 0; x < data.Width; x++) {
				int i = (y * data.Width + x) * 4;
				// The writer's rows are top first and its bytes BGRA.
				pixels[(data.Height - 1 - y) * data.Width + x] = new Color32(data.Pixels[i + 2], data.Pixels[i + 1], data.Pixels[i], 255);
			}
		}
		if (e_QRLogoTex != null && e_EmbedLogoRatio > 0.001f) { EmbedLogo(pixels, data.Width, data.Height); }
		tex.SetPixels32(pixels);
		onQREncodeFinished?.Invoke(tex);
		return 0;
	}

	void EmbedLogo(Color32[] pixels, int width, int height)
	{
		Color32[] logo = e_QRLogoTex.GetPixels32();
		int size = (int)(width * e_EmbedLogoRatio);
		int x0 = (width - size) / 2, y0 = (height - size) / 2;
		for (int y = 0; y < size; y++) {
			for (int x = 0; x < size; x++) {
				pixels[(y0 + y) * width + x0 + x] = logo[(y * e_QRLogoTex.height / size) * e_QRLogoTex.width + x * e_QRLogoTex.width / size];
			}
		}
	}
}

public class QRCodeDecodeController : MonoBehaviour
{
	public delegate void QRScanFinished(string str);

	public event QRScanFinished onQRScanFinished;

	/// <summary>What the device camera sees, and the photo the gallery hands over: the host's picture.</summary>
	public static Texture2D CameraImage;

	bool working;

	public void StartWork() { working = true; }

	public void StopWork() { working = false; }

	void Update()
	{
		if (!working || CameraImage == null) { return; }
		string text = DecodeByStaticPic(CameraImage);
		if (text != string.Empty) {
			working = false;
			onQRScanFinished?.Invoke(text);
		}
	}

	/// <summary>The text of the QR code in the picture, or an empty string when it holds none.</summary>
	public static string DecodeByStaticPic(Texture2D tex)
	{
		Color32[] pixels = tex.GetPixels32();
		byte[] gray = new byte[pixels.Length];
		for (int i = 0; i < pixels.Length; i++) { gray[i] = (byte)((pixels[i].r * 299 + pixels[i].g * 587 + pixels[i].b * 114) / 1000); }
		BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
		reader.Options.TryHarder = true;
		reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
		Result result = reader.Decode(new RGBLuminanceSource(gray, tex.width, tex.height, RGBLuminanceSource.BitmapFormat.Gray8));
		return result != null ? result.Text : string.Empty;
	}
}
