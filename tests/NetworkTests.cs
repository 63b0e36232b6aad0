// Tests of the network layer (issue 6): an action sent through NetworkRequestManager, the player loop and the
// game-server stand-in, its reply decrypted and parsed by the action and handed to the caller's delegate; and the
// error paths that every action rests on: a negative result, maintenance (-999) and a reply the client can't read.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class NetworkTests : System.IDisposable
{
	readonly GameServer.GameServer server;

	public NetworkTests()
	{
		GameHost.FreshProcess();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "network-tests", System.Guid.NewGuid().ToString("N"));
		PlayerPrefs.SetString(AbstractNetworkAction.GUESTUSERTOKEN, "standin-guest-token-1001");
		AbstractNetworkAction.userId = 1001;
		server = new GameServer.GameServer(GameServer.GameServer.DefaultDataFolder, 0) { Log = null }.Start();
		AbstractNetworkAction.HOST = server.BaseUrl;
		if (EL_Singleton<BattleDataManager>.GetInstance() == null)
		{
			new GameObject("BattleDataManager").AddComponent<BattleDataManager>();
		}
	}

	public void Dispose()
	{
		server.Stop();
	}

	// Requests the world's area list as the scene change to the world map does; returns the result the delegate got.
	int RequestAreaList(out NetworkRequestManager.ResponseAreaData data)
	{
		bool called = false;
		int result = 0;
		NetworkRequestManager.ResponseAreaData received = null;
		NetworkRequestManager.GetInstance().requestAreaDataList(1, AbstractNetworkAction.userId, (r, d) => { called = true; result = r; received = d; }, false);
		Assert.True(Host.RunUntil(() => called, 30f), "the delegate was not called");
		data = received;
		return result;
	}

	[Fact]
	public void AreaListGoesThroughTheServerToTheCallersDelegate()
	{
		NetworkRequestManager.ResponseAreaData data;
		Assert.Equal(1, RequestAreaList(out data));

		Assert.Equal(new[] { 1, 2, 3 }, data.areaDataList.Cast<AreaData>().Select(a => a.id));
		Assert.Equal("Area 2", ((AreaData)data.areaDataList[1]).name);
		GameServer.GameServer.Request request = server.Requests.Last();
		Assert.Equal("/dataresponse", request.Path);
		Assert.Contains("\"w\":\"1\"", request.Data);
	}

	[Fact]
	public void NegativeResultReachesTheDelegate()
	{
		server.SetAnswer("/dataresponse?rt=5", "{\"result\":-20000}");
		NetworkRequestManager.ResponseAreaData data;
		Assert.Equal(AbstractNetworkAction.RESULT_DATAERROR, RequestAreaList(out data));
	}

	[Fact]
	public void MaintenanceReplyGivesMaintenanceStatus()
	{
		server.SetAnswer("/dataresponse?rt=5", "{\"result\":-999}");
		NetworkRequestManager.ResponseAreaData data;
		Assert.Equal(AbstractNetworkAction.RESULT_MAINTENANCE, RequestAreaList(out data));
	}

	[Fact]
	public void UnreadableReplyGivesDecryptionError()
	{
		server.SetRawAnswer("/dataresponse?rt=5", new byte[] { 0x1f, 0x8b, 1, 2, 3, 4 });
		NetworkRequestManager.ResponseAreaData data;
		Assert.Equal(NetworkRequestManager.NETWORKREQUESTSTATUS_DECRYPTIONERROR, RequestAreaList(out data));
	}
}
