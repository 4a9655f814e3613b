/*
 * Static turn manager for a two-team match. GrabAllPlayers collects tagged scene objects into
 * Team1 and Team2, builds the turn order and gives Team1 its start weapons. NextPlayer then walks
 * that order, running end-of-turn hooks on the outgoing player and begin hooks on the incoming
 * one. Kill removes a player and rebuilds the order; this replaces PlayerOrderList and so resets
 * its index to -1. All state is static and shared, so GrabAllPlayers must run before the other
 * methods, which read the lists it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaFen.App;
using BeltaFen.App.Game;
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class PlayersTurnBasedController 
    {
        /// <summary>
        /// List of all player's in Team1
        /// </summary>
        public static List<PlayerItemStruct> Team1;
        /// <summary>
        /// List of all player's in Team2 (bad guys)
        /// </summary>
        public static List<PlayerItemStruct> Team2;
        /// <summary>
        /// An instance of equipment for Team1(human team)
        /// </summary>
        /// /// <value>Equipment</value>
        public static Equipment Team1Equipment;
        /// <summary>
        /// An instance of equipment for Team2(bad guys team)
        /// </summary>
        /// /// <value>Equipment</value>
        public static Equipment Team2Equipment;
        /// <summary>
        /// Set the current player of this turn
        /// </summary>
        /// <value>PlayerItemStruct</value>
        public static PlayerItemStruct CurrentPlayer = null;
        /// <summary>
        /// An event is fired when a turn wil start
        /// </summary>
        public static Action OnTurnBeginEvent;
        /// <summary>
        /// An event is fired when a turn has ended
        /// </summary>
        public static Action OnTurnEndEvent;
        /// <summary>
        /// Current order of all players
        /// </summary>
        public static PlayerOrderListStruct PlayerOrderList;
        /// <summary>
        /// Get the first player from team name
        /// </summary>
        /// <param name="_team">Team name, left to right, Team1 and Team2</param>
        public static PlayerItemStruct GetFirstPlayerFromTeam(string _team)
        {
            // Any string other than "Team1" selects Team2, and an empty team throws from the list
            // indexer.
            if (_team == "Team1") {
                return Team1[0];
            }
            return Team2[0];
        }

        public static void GrabAllPlayers()
        {
            // Reset List
            Team1 = new List<PlayerItemStruct>();
            Team2 = new List<PlayerItemStruct>();
            CurrentPlayer = null;

            // Sort by index
            PlayerComponents components;
            // Team1 is ordered by sibling index, so its turn order follows the hierarchy; Team2
            // keeps whatever order FindGameObjectsWithTag returns.
            GameObject[] team1 = GameObject.FindGameObjectsWithTag("Team1")
                .OrderBy(x => x.transform.GetSiblingIndex())
                .ToArray();
            foreach (var _player in team1) {
                components = new PlayerComponents();
                components.Player = _player.GetComponent<BeltaFen.App.Players>();
                components.Human = _player.GetComponent<Human>();
                components.Rigidbody2D = _player.GetComponent<Rigidbody2D>();
                components.SkeletonAnimation = _player.GetComponent<Spine.Unity.SkeletonAnimation>();
                components.Animator = _player.GetComponent<Animator>();
                // Each Team1 object needs a child named ClickableArea, or this line throws.
                components.Aim = _player.transform.Find("ClickableArea").GetComponent<BeltaFen.App.Game.Players.Components.Aim>();
                Team1.Add(new PlayerItemStruct{Player = _player, Components = components, SkipTurn = 0, TeamName = "Human"});
            }

            
            GameObject[] team2 = GameObject.FindGameObjectsWithTag("Team2");
            foreach (var _player in team2) {
                components = new PlayerComponents();
                components.Player = _player.GetComponent<BeltaFen.App.Players>();
                // CPU players get only the Players and CPU components; Human, Animator, Aim and
                // the skeleton stay unset, and Rigidbody2D is explicitly null.
                components.CPU = _player.GetComponent<CPU>();
                components.Rigidbody2D = null;
                Team2.Add(new PlayerItemStruct{Player = _player, Components = components, SkipTurn = 0, TeamName = "CPU"});
            }

            // sort it
            UpdatePlayersOrderList();

            /** Setup Equipment **/
            Team1Equipment = new Equipment(true);

            Team2Equipment = null;

            // Each start weapon is looked up in Team1Equipment by name and its amount is added to
            // what that entry already holds, so listing a weapon twice sums both amounts.
            for (int i = 0; i < GameCircle.Instance.LevelSettings.StartWeapons.Count; i++)
            {
                Weapon _weapon = Team1Equipment.Get(GameCircle.Instance.LevelSettings.StartWeapons[i].Name);
                _weapon.Amount += GameCircle.Instance.LevelSettings.StartWeapons[i].Amount;
            }
        }

        /// <summary>
        /// Rebuilds PlayerOrderList from the current teams and returns false, after reporting game
        /// over, when either team is empty. The new list starts with index -1, so the next
        /// NextPlayer begins at its first entry.
        /// </summary>
        public static bool UpdatePlayersOrderList()
        {
            PlayerOrderList = new PlayerOrderListStruct();

            List<PlayerItemStruct> firstHand, secondHand;
            if (GameCircle.Instance.Settings.Team_1_Play_First) {
                firstHand = Team1;
                secondHand = Team2;
            } else {
                // Range(0, 2) on ints yields 0 or 1, so each team opens half the time. The roll
                // repeats on every rebuild, including after each Kill.
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    firstHand = Team1;
                    secondHand = Team2;
                }
                else
                {
                    firstHand = Team2;
                    secondHand = Team1;
                }
            }
            
            // An empty team means the other side won. With Team_1_Play_First off either team may be
            // "first", so the winner is named by which team is empty.
            if (firstHand.Count < 1 || secondHand.Count < 1) {
                if (Team1.Count < 1)
                {
                    GameCircle.Instance.OnGameOver("CPU");
                }
                else
                {
                    GameCircle.Instance.OnGameOver("Human");
                }
                return false;
            }

            // Ping-pong alternates the teams and cycles the shorter one until both have been
            // walked once, giving 2 × the larger team size entries. With Team1 A, B, C and Team2 X
            // the order is A X B X C X, and the loop stops when C completes the first hand.
            if (GameCircle.Instance.Settings.Ping_Pong) {
                bool isCompletedFirstHand = false,
                isCompletedSecondHand = false;

                int firstHandCounter = 0,
                secondHandCounter = 0;

                do{
                    PlayerOrderList.Players.Add(firstHand[firstHandCounter]);
                    PlayerOrderList.Players.Add(secondHand[secondHandCounter]);
                    
                    firstHandCounter++;
                    secondHandCounter++;
                    if (firstHandCounter >= firstHand.Count) {
                        isCompletedFirstHand = true;
                        firstHandCounter = 0;
                    }
                    if (secondHandCounter >= secondHand.Count) {
                        isCompletedSecondHand = true;
                        secondHandCounter = 0;
                    }
                } while(!isCompletedFirstHand || !isCompletedSecondHand);
            } else {
                // Otherwise the whole first team plays, then the whole second team.
                foreach (PlayerItemStruct item in firstHand) {
                    PlayerOrderList.Players.Add(item);
                }
                foreach (PlayerItemStruct item in secondHand) {
                    PlayerOrderList.Players.Add(item);
                }
            }

            return true;
        }

        /// <summary>
        /// Matches by the Player GameObject, searching Team1 first, and returns null when the
        /// object is in neither team, for example after Kill removed it.
        /// </summary>
        public static PlayerItemStruct Find(GameObject _go)
        {
            // First Team
            for (int i = 0; i < Team1.Count; i++) {
                if (Team1[i].Player.Equals(_go)) {
                    return Team1[i];
                }
            }

            // Second Team
            for (int i = 0; i < Team2.Count; i++) {
                if (Team2[i].Player.Equals(_go)) {
                    return Team2[i];
                }
            }

            return null;
        }
        
        /// <summary>
        /// Advances one entry; on passing the end it runs EndTurn to tick the SkipTurn counters and
        /// wraps to 0. Outgoing hooks run before CurrentPlayer is replaced, in this order: global
        /// event, Players component, then Human or CPU by TeamName. SkipTurn itself is not read
        /// here.
        /// </summary>
        public static PlayerItemStruct NextPlayer()
        {
            PlayerOrderList.OrderIndex++;
            if (PlayerOrderList.OrderIndex >= PlayerOrderList.Players.Count) {
                EndTurn();
                PlayerOrderList.OrderIndex = 0;
            }

            // CurrentPlayer is null on the first call after GrabAllPlayers, so no end hooks run
            // then.
            if (CurrentPlayer != null) {
                if (OnTurnEndEvent != null) {
                    OnTurnEndEvent();
                }
                CurrentPlayer.Components.Player.OnTurnEnd();

                if (CurrentPlayer.TeamName == "Human") {
                    CurrentPlayer.Components.Human.OnTurnEnd();
                } else {
                    CurrentPlayer.Components.CPU.OnTurnEnd();
                }
            }
            CurrentPlayer = PlayerOrderList.Players[PlayerOrderList.OrderIndex];
        
            if (OnTurnBeginEvent != null) {
                OnTurnBeginEvent();
            }
            CurrentPlayer.Components.Player.OnTurnBegin();
            if (CurrentPlayer.TeamName == "Human") {
                CurrentPlayer.Components.Human.OnTurnBegin();
            } else {
                CurrentPlayer.Components.CPU.OnTurnBegin();
            }

            return CurrentPlayer;
        }

        /// <summary>
        /// Removes CurrentPlayer by TeamName: "Human" goes from Team1, anything else from Team2.
        /// CurrentPlayer stays set, so the next NextPlayer still runs its end hooks.
        /// </summary>
        public static void Kill()
        {
            if (CurrentPlayer.TeamName == "Human") {
                Team1.Remove(CurrentPlayer);
            } else {
                Team2.Remove(CurrentPlayer);
            }

            UpdatePlayersOrderList();
        }

        /// <summary>
        /// Same as Kill() for a given player; removing one that is not in its team changes no list
        /// but still rebuilds the order.
        /// </summary>
        public static void Kill(PlayerItemStruct _player)
        {
            if (_player.TeamName == "Human") {
                Team1.Remove(_player);
            } else {
                Team2.Remove(_player);
            }

            UpdatePlayersOrderList();
        }

        /// <summary>
        /// Decrements only positive counters, so SkipTurn never goes below zero, and each player once,
        /// at its first entry, although ping-pong order may list it several times.
        /// </summary>
        private static void EndTurn()
        {
            for (int i = 0; i < PlayerOrderList.Players.Count; i++) {
                if (PlayerOrderList.Players[i].SkipTurn > 0 && PlayerOrderList.Players.IndexOf(PlayerOrderList.Players[i]) == i) {
                    PlayerOrderList.Players[i].SkipTurn--;
                }
            }
        }
    }
}
