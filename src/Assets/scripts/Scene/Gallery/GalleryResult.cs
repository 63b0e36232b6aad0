using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト結果: ギャラリーのピース獲得 (Prefabs/Result/GalleryResult).
/// 獲得したギャラリーの原画を出し、今回手に入れたピースを順にサーバーの状態にして見せます. OKで次の結果へ進みます.
/// </summary>
public class GalleryResult : PointResultBase
{
	// ピースを1つ開く間隔
	private const float PIECE_OPEN_INTERVAL = 0.3f;

	[SerializeField] private Transform m_windowRoot = null;
	[SerializeField] private SysFontText m_hintText = null;
	[SerializeField] private EX2D_Button m_okButton = null;

	private GalleryKeyVisualWindow m_keyVisualWindow = null;
	private GalleryData m_galleryData = null;

	public Transform windowRoot
	{
		get { return m_windowRoot; }
	}

	public void SetGalleryKeyVisualWindow(GalleryKeyVisualWindow window)
	{
		m_keyVisualWindow = window;
	}

	protected override void Prepare()
	{
		m_galleryData = EL_Singleton<GameManager>.GetInstance().GetGalleryData();
		if (m_galleryData == null || m_galleryData.ImageDataList.Count <= 0 || m_keyVisualWindow == null)
		{
			EndResult();
			return;
		}

		m_okButton.gameObject.SetActive(false);
		GalleryImageData imageData = m_galleryData.ImageDataList[0];
		m_hintText.Text = imageData.hintMessage;

		List<string> imageList = new List<string>() { m_galleryData.GetFrameImagePath(), m_galleryData.GetPieceImagePath() };
		DownloadImg(imageList, () => {
			StartCoroutine(ShowGallery(imageData, imageList));
		});
	}

	private IEnumerator ShowGallery(GalleryImageData imageData, List<string> imageList)
	{
		while (!m_keyVisualWindow.IsInitialize)
		{
			yield return null;
		}
		Texture2D frameTexture = null;
		Texture2D pieceTexture = null;
		if (m_ImgDict != null)
		{
			m_ImgDict.TryGetValue(imageList[0], out frameTexture);
			m_ImgDict.TryGetValue(imageList[1], out pieceTexture);
		}
		m_keyVisualWindow.SetUITexture(frameTexture, pieceTexture);

		// 今回手に入れたピースは閉じた状態から見せる
		int[] getPieces = imageData.getPieces ?? new int[0];
		if (imageData.pieceFlags != null)
		{
			m_keyVisualWindow.SetPiece(imageData.pieceFlags);
		}
		foreach (int piece in getPieces)
		{
			m_keyVisualWindow.SetPiece(piece, (int)GalleryImageData.PieceState.NotOpened);
		}

		bool isLoaded = false;
		m_keyVisualWindow.LoadImage(imageData, !RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default), () => {
			isLoaded = true;
		});
		while (!isLoaded)
		{
			yield return null;
		}

		bool isFadeIn = false;
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(() => {
			isFadeIn = true;
		});
		while (!isFadeIn)
		{
			yield return null;
		}

		foreach (int piece in getPieces)
		{
			yield return new WaitForSeconds(PIECE_OPEN_INTERVAL);
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			m_keyVisualWindow.SetPiece(piece, (imageData.pieceFlags != null && piece < imageData.pieceFlags.Length) ? imageData.pieceFlags[piece] : (int)GalleryImageData.PieceState.Drop);
		}

		m_okButton.gameObject.SetActive(true);
	}

	private void OnPressedOK(EX2D_Button button)
	{
		m_okButton.gameObject.SetActive(false);
		EndResult();
	}

	private void EndResult()
	{
		if (m_manager != null)
		{
			m_manager.shownPieceCollectResult();
		}
	}
}
