/*
 * Decides at startup where the player's market data comes from. If the user model reports a save
 * time above zero, it loads the save; when that fails it falls back to the local save, a fresh
 * start save, or a server load. Otherwise it keeps an existing local save or writes a new one.
 * Complete runs on every successful path, but a server failure other than the download-data code
 * only logs, notifies a login error and leaves the task uncompleted.
 */
using Zaltanix.IdleMarket.Model;
using zaltanix.kernel;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Saves
{
	public class TaskLoadSave : Task
	{
		[Inject]
		private SaveSystem _saveSystem;

		[Inject(Id = "localplayer")]
		private zaltanix.corebase.user.UserModel _userModel;

		[Inject]
		private IMessageBusGlobalSubscriber _messageBus;

		[Inject]
		private MarketGameStaticModel _gameStaticModel;

		/// <summary>
		/// A new player's market, saved locally and on the server.
		/// </summary>
		private void CreateStartSave()
		{
			_saveSystem.Save(SaveModel.CreateInitialModel(_gameStaticModel), true);
		}

		protected override void DoStart()
		{
			if (_userModel.data_save_time > 0)
			{
				_saveSystem.Load(delegate
				{
					Complete();
				}, delegate(string error)
				{
					if (_saveSystem.IsLocalSaveAvailable())
					{
						Complete();
					}
					else if (error == "JSON")
					{
						// A load failure reported as "JSON" with no local save replaces the data
						// with a new start save instead of asking the server.
						CreateStartSave();
						Complete();
					}
					else
					{
						_saveSystem.ServerLoad(delegate
						{
							Complete();
						}, delegate(int errorCode)
						{
							if (errorCode == zaltanix.ErrorCodes.ErrorDownloadingGameData)
							{
								CreateStartSave();
								Complete();
							}
							else
							{
								LoginErrorEvent loginErrorEvent = new LoginErrorEvent(LoginErrorEvent.LoginErrorEventCode.Other, errorCode);
								Debug.LogError("errorCode: " + loginErrorEvent.errorCode + ", userId: " + _userModel.Id);
								_messageBus.Notify(loginErrorEvent);
							}
						});
					}
				});
			}
			else
			{
				if (!_saveSystem.IsLocalSaveAvailable())
				{
					CreateStartSave();
				}
				Complete();
			}
		}
	}
}
