using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 에셋 번들 관련 데이터를 관리
/// </summary>
public class BundleManager : MonoBehaviour
{
    /// <summary>
    /// 번들 데이터 리스트
    /// </summary>
    private static BundleList bundleList = null;

    /// <summary>
    /// 번들 리스트 파일 저장 경로
    /// </summary>
    private string bundleListFilePath = string.Empty;

    /// <summary>
    /// String 처리 관련 변수
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    /// <summary>
    /// 에셋번들(key = 번들명, value = 에셋번들) 딕셔너리
    /// </summary>
    private static Dictionary<string, AssetBundle> assetBundleDictionary = new Dictionary<string, AssetBundle>();
    
    /// <summary>
    /// 번들 체크 결과 데이터
    /// </summary>
    private BundleCheckResult bundleCheckResult;

    /// <summary>
    /// 번들 관련 처리 완료여부
    /// </summary>
    private bool processEnd;

    /// <summary>
    /// 정보처리 시도 횟수
    /// </summary>
    private int processTryCount = 0;

    /// <summary>
    /// 재시도 최대 횟수
    /// </summary>
    private const int maxTryCount = 5;

    /// <summary>
    /// 다운로드 슬라이드
    /// </summary>
    [SerializeField] private UISlider downloadSlider;

    /// <summary>
    /// 다운로드 라벨
    /// </summary>
    [SerializeField] private UILabel downloadLabel;

    #region Singleton
    /// <summary>
    /// 싱글톤 인스턴스
    /// </summary>
    private static BundleManager instance;

    /// <summary>
    /// 싱글톤 가져오기(관련 오브젝트가 없으면 씬을 검색해서 가져옴)
    /// </summary>
    public static BundleManager Instance
    {
        get
        {
            if (!instance)
            {
                // Falls back to a scene search when the cached reference is missing or destroyed.
                // If no BundleManager exists, it logs and returns null.
                instance = FindObjectOfType<BundleManager>();

                if (!instance)
                {
                    Debug.Log("BundleManager 찾을 수 없음");
                }
            }

            return instance;
        }
    }
    #endregion

    private void Awake()
    {
        // A later copy destroys itself and returns before it touches the shared static bundleList,
        // so only the first instance loads the list file.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            // 인스턴스가 없다면, 자신을 인스턴스로 등록
            instance = this;
            // 씬이 바뀔시 초기화 되지 않게 설정
            DontDestroyOnLoad(this.gameObject);
        }

        processEnd = false;

        //---> 번들 리스트 파일 분석

        // 번들 리스트 파일 경로 세팅
        stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.Append(Application.persistentDataPath).Append("/bundleList.dat");
        bundleListFilePath = stringBuilder.ToString();

        if (File.Exists(bundleListFilePath))
        {
            // A missing, unreadable or malformed list file yields null here and is replaced with
            // an empty list below, so bundleList is never null after Awake.
            bundleList = LoadDataFromBinary<BundleList>(bundleListFilePath);
        }
        else
        {
            bundleList = new BundleList();
        }

        if (bundleList == null)
        {
            bundleList = new BundleList();
        }
        //<--- 번들 리스트 파일 분석

        if (downloadSlider != null)
        {
            downloadSlider.gameObject.SetActive(false);
        }

        processTryCount = 0;
    }

    /// <summary>
    /// 번들 데이터 체크 결과 요청 프로세스
    /// </summary>
    public void CheckBundleDataResultProcess()
    {
        // The attempt counter is shared: every call uses one of maxTryCount attempts, including
        // retries after a bad result code. When the attempts run out, the counter resets and the
        // quit popup is shown instead of another request.
        if (processTryCount < maxTryCount)
        {
            processTryCount++;

            // 명령어 세팅
            string cmd = "/BangGongHoCdnServer/bundle/check";

            // 파라미터 리스트 세팅
            List<WebParameter> paramList = new List<WebParameter>();

            // 번들데이터 세팅(Json파일 형태로 전달)

            paramList.Add(new WebParameter("bundleData", JsonUtility.ToJson(bundleList)));

            StartCoroutine(WebManager.Instance.RequestToCdnServer(cmd, paramList, CallbackCheckBundleDataResultProcess));
        }
        else
        {
            // 트라이 카운트 초기화
            processTryCount = 0;

            stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.Append(NGUILocalization.GetValue("serverResponseError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));

            // 웹 통신 에러 팝업 노출
            Renvanex.PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<Renvanex.ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);
        }
    }

    /// <summary>
    /// 번들 데이터 체크 결과 요청 프로세스 처리
    /// </summary>
    /// <param name="wwwStr">반환케이스 스트링</param>
    private void CallbackCheckBundleDataResultProcess(string wwwStr)
    {
        bundleCheckResult = JsonUtility.FromJson<BundleCheckResult>(wwwStr);

        // Result codes: 0 means the local list is current, 1 means bundles must be removed or
        // downloaded, and anything else retries through the capped request above.
        if (bundleCheckResult.resultCode == 0)
        {
            // 갱신할 필요가 없음
            SaveBundleList();
        }
        else if (bundleCheckResult.resultCode == 1)
        {
            // 번들 파일 프로세스 진행
            ProcessBundleFile();
        }
        else
        {
            // 오류 처리(다시 시도해야 함)
            CheckBundleDataResultProcess();
        }
    }

    /// <summary>
    /// 번들 파일 프로세스
    /// </summary>
    private void ProcessBundleFile()
    {
        int index = 0;
        int loop = 0;
        // Removals run before downloads, and each removeBundleList entry is matched to the local
        // list by bundleName.
        int loopMax = bundleCheckResult.removeBundleList.Count;

        string fileStr = "";
        BundleData bundleListData = null;

        Debug.Log("remove = " + bundleCheckResult.removeBundleList.Count);

        //----------------------------------------------------
        // 삭제 파일 프로세스

        // 삭제 후 다운 받아야 하는 데이터 정리(코드로 체크해서 삭제 후에 다운할 번들만 검색)
        for (loop = 0; loop < loopMax; loop++)
        {
            bundleListData = bundleCheckResult.removeBundleList[loop];

            index = bundleList.bundleDataList.FindIndex(tempData => tempData.bundleName.Equals(bundleListData.bundleName));

            fileStr = string.Format("{0}/{1}/{2}", Application.persistentDataPath, bundleList.bundleDataList[index].bundlePath, bundleList.bundleDataList[index].bundleFileName);

            // The stored file is deleted only when its path resolves inside persistentDataPath.
            // The list entry is removed below either way.
            if (!IsInsideDataPath(fileStr))
            {
                Debug.LogError("invalid bundle path = " + fileStr);
            }
            else if (File.Exists(fileStr))
            {
                File.Delete(fileStr);
                
                Debug.Log("delete = " + fileStr);
            }

            bundleList.bundleDataList.RemoveAt(index); // 번들 리스트에서 지우기
        }
        // 삭제 파일 프로세스
        //----------------------------------------------------

        // 업데이트가 필요한 번들이 있다면,
        if (bundleCheckResult.updateBundleList.Count > 0)
        {
            // Converts bytes to megabytes, truncated to two decimals for the popup. Example:
            // 5,500,000 / 1,048,576 = 5.245, times 100 = 524.5, floored to 524, divided by 100 =
            // 5.24 MB.
            double bundleSize = bundleCheckResult.updateBundleSize / System.Math.Pow(1024, 2) * 100;
            bundleSize = System.Math.Floor(bundleSize) / 100;

            // 팝업 노출
            stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.Append(NGUILocalization.GetValue("bundleDownloadNotice")).Append(bundleSize).Append("MB");
            // Confirming starts the download coroutine, and declining quits the app.
            Renvanex.PopupManager.Instance.OpenPopup("CheckPopup").GetComponent<Renvanex.CheckPopupManager>().ShowCheckPopup(stringBuilder.ToString(), ProcessStartBundleDownload, WebManager.Instance.EventCallbackApplicationQuit, false);
        }
        else
        {
            // Nothing needs downloading, but the list is still saved so the removals and the new
            // version persist.
            SaveBundleList();
        }
    }

    /// <summary>
    /// 번들 다운로드 진행 메소드
    /// </summary>
    private void ProcessStartBundleDownload()
    {
        StartCoroutine(BundleDownCoroutine());
    }

    /// <summary>
    /// 번들 다운로드 코루틴
    /// </summary>
    private IEnumerator BundleDownCoroutine()
    {
        string tempOsType = WebManager.Instance.OsType;

        Debug.Log("update = " + bundleCheckResult.updateBundleList.Count + " / size = " + bundleCheckResult.updateBundleSize);
        
        // An OsType of "W" requests the same bundle files as "A".
        if (tempOsType.Equals("W"))
        {
            tempOsType = "A";
        }
        
        if (downloadSlider != null)
        {
            downloadSlider.gameObject.SetActive(true);
        }
        
        ulong fileSize = 0;

        ulong downloadBytes = 0;
        float downloadProgress = 0;

        string tempURL = string.Format("{0}{1}", WebManager.Instance.CdnServerURL, "/BangGongHoCdnServer/bundle/download");

        int index = bundleCheckResult.updateBundleList.Count - 1;
        int loopMax = 0;

        int count = 1;
        int countMax = bundleCheckResult.updateBundleList.Count;

        // Walks updateBundleList from the last entry to the first, so removing an entry after a
        // 404 shifts only entries already handled. count runs from 1 to countMax for the progress
        // label.
        for (count = 1; index >= loopMax; index--, count++) // 개수만큼 반복
        {
            if (downloadSlider != null)
            {
                downloadSlider.value = 0;
            }

            WWWForm form = new WWWForm();

            form.AddField("bundleName", bundleCheckResult.updateBundleList[index].bundleName);
            form.AddField("osType", tempOsType);

            fileSize = (ulong)bundleCheckResult.updateBundleList[index].bundleFileSize;

            Debug.Log(count + " / " + countMax + " > " + bundleCheckResult.updateBundleList[index].bundleName + " / " + fileSize);

            using (UnityWebRequest www = UnityWebRequest.Post(tempURL, form))
            {
                // 주의! 아래 코드가 추가되지 않으면 다운로드 후에 byte 배열을 가져오지 못함
                www.chunkedTransfer = false;

                www.SendWebRequest();

                if (downloadLabel != null)
                {
                    downloadLabel.text = string.Format(NGUILocalization.GetValue("bundleDownloadProgress"), count, countMax);
                }

                // Polls once per frame. On an HTTP or network error the loop stops early, and the
                // check after it decides what happens.
                while (!www.isDone)
                {
                    if (www.isHttpError || www.isNetworkError)
                    {
                        break;
                    }

                    downloadBytes = www.downloadedBytes;

                    if (downloadBytes > 0)
                    {
                        // The fraction uses the server's bundleFileSize, so 3,000,000 of
                        // 12,000,000 bytes gives 0.25.
                        downloadProgress = downloadBytes * 1.0f / fileSize;
                    }
                    else
                    {
                        downloadProgress = 0;
                    }

                    if (downloadSlider != null)
                    {
                        downloadSlider.value = downloadProgress;
                    }

                    Debug.Log(count + " > " + bundleCheckResult.updateBundleList[index].bundleName + " / " + www.downloadedBytes + " / " + fileSize + " / " + downloadProgress);

                    yield return null;
                }

                // 예외 발생!
                if (www.isHttpError || www.isNetworkError)
                {
                    Debug.Log(www.error);

                    // 404는 다시 다운받을 필요 없으므로 리스트에서 제외시킨다.
                    if (www.responseCode == 404)
                    {
                        // continue still runs the loop step, so index and count advance as they do
                        // for a finished bundle. The removed entry is never written into the saved
                        // list.
                        bundleCheckResult.updateBundleList.RemoveAt(index);
                        continue;
                    }

                    // 재시작을 안내하는 팝업을 띄우면서 다운로드 코루틴을 빠져나간다.
                    stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
                    stringBuilder.Append(NGUILocalization.GetValue("bundleDownloadError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
                    Renvanex.PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<Renvanex.ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);

                    // Any other error leaves without saving the list, so the next start repeats
                    // the check.
                    yield break;
                }

                byte[] bundleData = www.downloadHandler.data;

                // If the combined path ends up outside persistentDataPath, SaveBundleFile rejects
                // it.
                string filePath = Path.Combine(Application.persistentDataPath, bundleCheckResult.updateBundleList[index].bundlePath);
                filePath = Path.Combine(filePath, bundleCheckResult.updateBundleList[index].bundleFileName);

                // 데이터 파일 생성
                if (!SaveBundleFile(bundleData, filePath))
                {
                    stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
                    stringBuilder.Append(NGUILocalization.GetValue("bundleDownloadError")).Append("\n").Append(NGUILocalization.GetValue("appRestart"));
                    Renvanex.PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<Renvanex.ConfirmPopupManager>().ShowConfirmPopup(stringBuilder.ToString(), WebManager.Instance.EventCallbackApplicationQuit, false);

                    yield break;
                }
            } // 번들 다운 과정
        } // 번들 다운 개수 반복 과정

        if (downloadSlider != null)
        {
            downloadSlider.gameObject.SetActive(false);
        }

        // Reached only when every request either completed or returned 404.
        SaveBundleList();
    }

    /// <summary>
    /// 번들 리스트 저장 메소드
    /// </summary>
    private void SaveBundleList()
    {
        // 번들 체크 결과 데이터가 없을 경우에는 처리할 필요가 없다
        if (bundleCheckResult != null)
        {
            // 버전 정보 세팅
            bundleList.version = bundleCheckResult.version;
            WebManager.Instance.BundleVersion = bundleList.version;

            BundleData bundleData = null;

            int loop = 0;
            // Each downloaded bundle is merged by bundleName: added if new, otherwise its version,
            // path, file name and size are overwritten. This keeps one entry per name.
            int loopMax = bundleCheckResult.updateBundleList.Count;
            int index = 0;

            for (loop = 0; loop < loopMax; loop++)
            {
                bundleData = bundleCheckResult.updateBundleList[loop];

                index = bundleList.bundleDataList.FindIndex(tempData => tempData.bundleName.Equals(bundleData.bundleName));

                if (index < 0)
                {
                    bundleList.bundleDataList.Add(new BundleData(bundleData.bundleName, bundleData.bundleVersion, bundleData.bundlePath, bundleData.bundleFileName, bundleData.bundleFileSize));
                }
                else
                {
                    bundleList.bundleDataList[index].bundleVersion = bundleData.bundleVersion;
                    bundleList.bundleDataList[index].bundlePath = bundleData.bundlePath;
                    bundleList.bundleDataList[index].bundleFileName = bundleData.bundleFileName;
                    bundleList.bundleDataList[index].bundleFileSize = bundleData.bundleFileSize;
                }
            } // 번들 리스트에 번들을 추가하는 부분
        } // 번들 체크 결과 데이터가 없을 경우가 아니라면

        //---> 로컬에 번들 리스트 파일을 저장
        stringBuilder = stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.Append(Application.persistentDataPath).Append("/bundleList.dat");
        bundleListFilePath = stringBuilder.ToString();
        // The list is saved even without a check result. processEnd is then set and authentication
        // starts, so every completed path of the update flow ends here.
        SaveDataToBinary(bundleList, bundleListFilePath);
        //<--- 로컬에 번들 리스트 파일을 저장

        processEnd = true;

        SettingGameDataFromAssetBundleFile();
    }

    /// <summary>
    /// 번들 파일 생성
    /// </summary>
    /// <param name="data">번들 데이터</param>
    /// <param name="filePath">번들 파일 경로</param>
    /// <returns>false when writing the file failed, which stops the download</returns>
    private bool SaveBundleFile(Byte[] data, string filePath)
    {
        // Writes only under persistentDataPath. A rejected path is logged and skipped without
        // stopping the download loop.
        if (!IsInsideDataPath(filePath))
        {
            Debug.LogError("invalid bundle path = " + filePath);
            return true;
        }

        if (!Directory.Exists(Path.GetDirectoryName(filePath)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }

        // Write failures are logged and reported, so the download coroutine stops before the list is saved.
        try
        {
            File.WriteAllBytes(filePath, data);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(filePath + "\n" + e.Message);
            return false;
        }
    }

    /// <summary>
    /// 파일 경로가 persistentDataPath 하위에 있는지 확인
    /// </summary>
    /// <param name="filePath">파일 경로</param>
    /// <returns>하위 경로 여부</returns>
    private static bool IsInsideDataPath(string filePath)
    {
        try
        {
            // The trailing separator stops a sibling folder whose name merely begins with the same
            // text from matching. GetFullPath resolves ".." segments before the comparison, and
            // any exception from a malformed path counts as outside.
            string basePath = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 에셋 번들 파일 목록 출력 후 계정연동 시작
    /// </summary>
    private void SettingGameDataFromAssetBundleFile()
    {
        int loop = 0;
        // Logs the local list, then hands control to IntroManager to start authentication.
        int loopMax = bundleList.bundleDataList.Count;

        for (loop = 0; loop < loopMax; loop++)
        {
            Debug.Log((loop + 1) + " > " + bundleList.bundleDataList[loop].bundleName);
        }

        // 인트로 매니저의 계정연동 시작
        IntroManager.Instance.ProcessStartAuthentication();
    }

    /// <summary>
    /// 에셋 번들 파일을 로드
    /// </summary>
    /// <typeparam name="T">Unity Object 타입 형태(T is UnityEngine.Object)</typeparam>
    /// <param name="bundleName">번들명</param>
    /// <param name="fileName">파일명</param>
    /// <returns>번들로 읽은 에셋</returns>
    public T LoadAssetBundleFile<T>(string bundleName, string fileName) where T : class
    {
        BundleData bundleListData = bundleList.bundleDataList.Find(tempData => tempData.bundleName.Equals(bundleName));

        AssetBundle assetBundle = null;

        if (bundleListData != null)
        {
            // 에셋번들 딕셔너리 분석
            if (assetBundleDictionary.ContainsKey(bundleName))
            {
                assetBundle = assetBundleDictionary[bundleName];
            }

            // 에셋번들이 없을 경우에는 로딩
            if (assetBundle == null)
            {
                // AssetBundle.LoadFromFile returns null when the file cannot be loaded. That null
                // is cached as well, and the null check above retries the load on the next call.
                assetBundle = AssetBundle.LoadFromFile(Path.Combine(Path.Combine(Application.persistentDataPath, bundleListData.bundlePath), bundleListData.bundleFileName));
                assetBundleDictionary[bundleName] = assetBundle;
            }
        }
        else
        {
            Debug.LogError("번들 데이터가 없음! / 번들 다운관련 프로세스 진행종료 = " + processEnd);
        }

        T temp = null;

        if (assetBundle != null)
        {
            // Returns null when the bundle is not in the list, could not be loaded, lacks the
            // asset, or the asset is not a T.
            temp = assetBundle.LoadAsset(fileName) as T;
        }

        return temp;
    }

    /// <summary>
    /// JSON 형태로 저장
    /// </summary>
    /// <typeparam name="T">데이터 클래스 타입</typeparam>
    /// <param name="data">데이터</param>
    /// <param name="filePath">파일 경로</param>
    private void SaveDataToBinary<T>(T data, string filePath)
    {
        File.WriteAllText(filePath, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// JSON 형태로 로드
    /// </summary>
    /// <typeparam name="T">데이터 클래스 타입</typeparam>
    /// <param name="filePath">파일 경로</param>
    private T LoadDataFromBinary<T>(string filePath)
    {
        T data = default(T);

        if (File.Exists(filePath))
        {
            try
            {
                // A missing file or a parse exception leaves the default value, which is null for
                // class types.
                data = JsonUtility.FromJson<T>(File.ReadAllText(filePath));
            }
            catch (Exception e)
            {
                Debug.LogWarning(filePath + "\n" + e.Message);
            }
        }

        return data;
    }
}
