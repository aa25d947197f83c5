/*
 * Bootstrap step that loads admin tool commands and runs each pending one inside a game state
 * manipulation. A command is pending while its CompletedAt is DateTime.MinValue. If any pending
 * command fails, every pending command is marked unsuccessful, the list is reported, and the step
 * yields PendingHardReload. If all succeed, the game state is force-saved and the step yields
 * CleanAssetCache or ContinueExecution, depending on a PlayerPrefs flag. When nothing is pending,
 * nothing is run, reported or saved, and execution simply continues.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using System;

namespace Alsanor.Adv5.Start
{
  public class ApplyAdminToolCommandsCommand : IResultCommandAsync<BootstrapState>
  {
    [Inject]
    public IAdminToolService AdminToolService { private get; set; }

    [Inject]
    public IGameStateService GameStateService { private get; set; }

    [Inject]
    public SceneLoader SceneLoader { private get; set; }

    [Inject]
    public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

    public IEnumerator<BootstrapState> Execute()
    {
      ErrorAnalyticsService.AddBreadcrumb("apply admin tool commands");

      return AdminToolService.LoadCommands().ContinueWith(commands =>
      {
        return ExecuteCommands(commands);
      });
    }

    private IEnumerator<BootstrapState> ExecuteCommands(List<AdminToolCommand> commands)
    {
      var success = true;
      var pendingCommandExists = false;
      foreach(AdminToolCommand command in commands)
      {
        // Commands already completed are skipped, both here and in the rollback loop.
        if(command.CompletedAt == DateTime.MinValue)
        {
          pendingCommandExists = true;
          GameStateService.ManipulateGameState(() =>
          {
            command.Execute();
          });

          if(!command.Success)
          {
            success = false;
          }
        }
      }

      if(!success)
      {
        // command failed and rollback is needed. For rollback, the regardless if the command was 
        // succesful or not the rollback is performed if any of the commands fails. Example: command one sucessfull, two succeeded, three failed
        // --> rollback in command one and two (which may have been succesful before)
        foreach(AdminToolCommand command in commands)
        {
          if(command.CompletedAt == DateTime.MinValue)
          {
            // Only pending commands are reset, so a command that already succeeded in this run is
            // also reported as failed, while previously completed commands keep their Success
            // value.
            command.Success = false;
          }
        }
      }

      if(pendingCommandExists)
      {
        // The whole list, completed commands included, is passed to CompleteCommands.
        return AdminToolService.CompleteCommands(commands).ContinueWith(() =>
        {
          return ContinueOrReload(success);
        });
      }

      return Coroutines.Coroutines.Yield(BootstrapState.ContinueExecution);
    }

    private IEnumerator<BootstrapState> ContinueOrReload(bool success)
    {
      if(success)
      {
        // A missing key reads as 0 in PlayerPrefs.GetInt, so without the flag the state after the
        // save is ContinueExecution.
        var isCleanChache = PlayerPrefs.GetInt(PlayerPrefsConstants.CleanAssetCache) == 1;
        var state = isCleanChache ? BootstrapState.CleanAssetCache : BootstrapState.ContinueExecution;
        return GameStateService.ForceSaveGameState().Await().ContinueWith(() => state);
      }
      return Coroutines.Coroutines.Yield(BootstrapState.PendingHardReload);
    }
  }
}
