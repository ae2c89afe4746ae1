/*
 * Tests three helpers on their own: query-string parsing in DataUtils.HttpGetInfo, LZMA unpacking
 * of a download buffer, and SimpleHttp.HttpPost, both when the server answers and when it times
 * out. It inherits Harness to get the local server and streaming assets.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class HelperTests : Harness
{
    [Fact]
    public void HttpGetInfoKeepsEqualsInValuesAndIsNeverNull()
    {
        // The value itself contains '=', so splitting each pair must stop at its first '='; null
        // input gives an empty result, not null.
        Assert.Equal("YWI=", DataUtils.HttpGetInfo("ret=0&access_token=YWI=")["access_token"]);
        Assert.Equal("0", DataUtils.HttpGetInfo("ret=0&access_token=YWI=")["ret"]);
        Assert.Empty(DataUtils.HttpGetInfo(null));
    }

    [Fact]
    public void LzmaReadsOnlyTheGivenSizeOfADownloadBuffer()
    {
        byte[] packed = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "res/ui/login.unity3d"));
        // Appends 1000 filler bytes, so the output only matches if decompression stops at
        // packed.Length.
        byte[] buffer = packed.Concat(Enumerable.Repeat((byte)0x5A, 1000)).ToArray();
        string path = Path.Combine(Temp, "login.assetbundle");
        CompressHelper.DecompressDownloadBytesLZMA(buffer, path, packed.Length);
        Assert.Equal("TextAsset\nui/login", File.ReadAllText(path));
    }

    [Fact]
    public void HttpPostAnswersOrTimesOutWithNull()
    {
        WWW answer = null;
        bool called = false;
        SimpleHttp.HttpPost(Server.Url + "/verify", null, Encoding.UTF8.GetBytes("token=a&platform=GO"), www => { called = true; answer = www; }, 10f);
        Assert.True(RunUntil(() => called));
        Assert.StartsWith("ret=0&account=GO_a&", answer.text);

        // Port 0 lets the system pick a free port; nothing ever accepts or answers on it, so the
        // post can only end by its 1-second time-out.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        called = false;
        SimpleHttp.HttpPost("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", null, new byte[0], www => { called = true; answer = www; }, 1f);
        // A tenth of a second in, the callback must not have fired yet; it fires later with a null
        // answer.
        RunFor(0.1);
        Assert.False(called);
        Assert.True(RunUntil(() => called, 3));
        Assert.Null(answer);
        silent.Stop();
    }
}
