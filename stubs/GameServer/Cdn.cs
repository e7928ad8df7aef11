// Stand-in for the game's CDN: the bundle list check and the bundle download.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
    public sealed partial class GameServer
    {
        byte[] ServeCdn(string path, string body, out int status)
        {
            status = 200;
            lock (State.Sync)
            {
                if (path == "/BangGongHoCdnServer/bundle/check")
                {
                    // Sent like the web calls: raw, not URL-encoded.
                    Form form = Form.Parse(body, false);
                    BundleCheckResult result = TakeFailure(path, out int code)
                        ? new BundleCheckResult { resultCode = code, version = State.BundleVersion } : CheckBundles(form["bundleData"]);
                    State.Requests.Add(new RequestRecord { Path = path, Cmd = "", Form = form.Values, ResultCode = result.resultCode });
                    return Encoding.UTF8.GetBytes(Json.Write(result));
                }
                if (path == "/BangGongHoCdnServer/bundle/download")
                {
                    // Sent by UnityWebRequest.Post with a WWWForm: URL-encoded.
                    Form form = Form.Parse(body, true);
                    Bundle bundle = State.Bundles.FirstOrDefault(b => b.Data.bundleName == form["bundleName"]);
                    status = TakeFailure(path, out int code) ? 500 : bundle == null ? 404 : 200;
                    State.Requests.Add(new RequestRecord { Path = path, Cmd = "", Form = form.Values, ResultCode = status });
                    return status == 200 ? bundle.Bytes : Array.Empty<byte>();
                }
                status = 404;
                return Array.Empty<byte>();
            }
        }

        /// <summary>0 when the client's list matches the server's; else 1 with the bundles to fetch (new or other version) and to remove.</summary>
        BundleCheckResult CheckBundles(string bundleData)
        {
            BundleList client;
            try { client = Json.Read<BundleList>(string.IsNullOrEmpty(bundleData) ? "{}" : bundleData); }
            catch (Exception) { return new BundleCheckResult { resultCode = 2, version = State.BundleVersion }; }
            var result = new BundleCheckResult { version = State.BundleVersion };
            foreach (Bundle bundle in State.Bundles)
            {
                BundleData have = client.bundleDataList.FirstOrDefault(b => b.bundleName == bundle.Data.bundleName);
                if (have == null || have.bundleVersion != bundle.Data.bundleVersion) result.updateBundleList.Add(Json.Clone(bundle.Data));
            }
            foreach (BundleData have in client.bundleDataList)
                if (State.Bundles.All(b => b.Data.bundleName != have.bundleName)) result.removeBundleList.Add(Json.Clone(have));
            result.updateBundleSize = result.updateBundleList.Sum(b => b.bundleFileSize);
            result.resultCode = result.updateBundleList.Count == 0 && result.removeBundleList.Count == 0 && client.version == State.BundleVersion ? 0 : 1;
            return result;
        }
    }
}
