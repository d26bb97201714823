/*
 * Tests Obnolia2DataAdapter directly against the server from StandInFixture. The constructor
 * points the adapter at that server and collects every Error message in m_errors, which tests use
 * as failure messages and as evidence. Most tests sign in as the manager, choose location 101, and
 * follow the path from the daily routine to task log ids, log entries and their menu items or
 * equipment. They then save changes and read them back. The ids asserted (tasks 5001 and 5002,
 * logs 9001 and 9002, menu items 701 and 702, locations 101 and 102) come from the server's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Utils;
using Xunit;
using ZalveRix.Obnolia2;

namespace Tests.ZalveRix
{
    [Collection("StandIn")]
    public class Obnolia2AdapterTests
    {
        /// <summary>
        /// A new adapter and error list for every test, since xUnit builds one instance per test;
        /// only the server comes from the fixture.
        /// </summary>
        private readonly Obnolia2DataAdapter m_adapter = new Obnolia2DataAdapter();
        private readonly List<string> m_errors = new List<string>();
        private readonly StandInFixture m_fixture;

        public Obnolia2AdapterTests(StandInFixture fixture)
        {
            m_fixture = fixture;
            m_adapter.SetHost(fixture.Server.BaseUrl.TrimEnd('/'));
            // Failures are reported through this event, so tests check texts such as "400" or "No
            // user logged in" here.
            m_adapter.Error += (s, e) => m_errors.Add(e.Message);
        }

        private void SignIn(string user = "manager", string password = "manager-pass")
        {
            // The collected errors become the failure message, so a failed sign-in shows the
            // reason.
            Assert.True(m_adapter.Login(user, password).Result, string.Join("; ", m_errors));
        }

        [Fact]
        public void SignInLoadsTheProfileAndAWrongPasswordIsRefused()
        {
            // A wrong password returns false, reports HTTP status 400 and leaves no access token.
            Assert.False(m_adapter.Login("manager", "nope").Result);
            Assert.Contains(m_errors, e => e.Contains("400"));
            Assert.False(m_adapter.Data.HasAccessToken());
            SignIn();
            Assert.Equal("Reyes", m_adapter.Data.User.nameLast);
            Assert.Equal(101, m_adapter.Data.User.homeLocation);
        }

        [Fact]
        public void LocationCodesArePagedAndOneIsPicked()
        {
            SignIn();
            // With arguments 1 and 2 the call returns two of the three codes that
            // GetAllLocationCodes returns below.
            var codes = m_adapter.GetUserLocationCodes(1, 2).Result;
            Assert.Equal(new[] { "STORE-101", "STORE-102" }, codes.Select(c => c.locationCd));
            m_adapter.SetActiveLocation(102);
            Assert.Equal("STORE-102", m_adapter.GetCurrentLocationCode());
            Assert.Equal(3, m_adapter.GetAllLocationCodes().Result.Count);
        }

        [Fact]
        public void TodaysRoutineHoldsTheTasksToPerformNow()
        {
            SignIn();
            m_adapter.SetActiveLocation(101);
            var routine = m_adapter.GetDailyRoutine(DateTime.Now).Result;
            // dateInt holds year, month and day as one yyyyMMdd number.
            Assert.Equal(long.Parse(DateTime.Now.ToString("yyyyMMdd")), routine.dateInt);
            var now = Obnolia2Common.GetTasksToPerformNow(DateTime.Now, routine.GetUserTasks());
            Assert.Equal(new long[] { 5001, 5002 }, now.Select(t => t.id));
            // One day ahead, none of the routine's tasks is due.
            var yesterday = Obnolia2Common.GetTasksToPerformNow(DateTime.Now.AddDays(1), routine.GetUserTasks());
            Assert.Empty(yesterday);

            m_adapter.SetActiveLocation(102);
            // Location 102 gets a routine whose task list is empty, not null.
            Assert.Empty(m_adapter.GetDailyRoutine(DateTime.Now).Result.tasks);
        }

        [Fact]
        public void FoodLogEntriesAreJoinedToTheirMenuItemsAndSaved()
        {
            SignIn();
            m_adapter.SetActiveLocation(101);
            // A task id maps to its log id; an unknown task (999, below) gives 0 instead of an
            // error.
            long logId = m_adapter.GetTaskLogId(5001).Result;
            Assert.Equal(9001, logId);
            Assert.False(m_adapter.GetTemperatureLog(logId).Result.IsCategoryEquipment());
            var entries = m_adapter.GetTemperatureLogEntries(logId).Result;
            var items = m_adapter.GetLookMenuItems(logId).Result;
            var combined = Obnolia2Common.GetCombinedTempLogEntries(entries, items);
            Assert.Equal(new[] { "Chicken salad", "Ice cream", "Soup" }, combined.Select(c => c.LookMenuItem.GetName()));

            // The entries inside combined are the same objects as in entries, because these
            // changes are saved by passing entries.
            combined[0].LogEntry.SetTemperature(3.5f, true, Obnolia2TemperatureReading.StatusCodeOnStandard, 0);
            combined[1].LogEntry.SetEmpty();
            // Milliseconds since the Unix epoch, as the round-trip rule test shows.
            long stamp = Obnolia2Common.LocalTimeToObnolia2Millis(DateTime.Now);
            Assert.NotNull(m_adapter.SaveTemperatureLogEntries(logId, stamp, entries).Result);
            var saved = m_adapter.GetTemperatureLogEntries(logId).Result;
            Assert.Equal(3.5f, saved.Single(e => e.menuItem == 701).readings[0].usrTemperature);
            Assert.True(saved.Single(e => e.menuItem == 702).IsEmpty());
            Assert.Equal(0, m_adapter.GetTaskLogId(999).Result);
        }

        [Fact]
        public void EquipmentLogEntriesMatchTheirEquipmentAndAreSaved()
        {
            SignIn();
            m_adapter.SetActiveLocation(101);
            long logId = m_adapter.GetTaskLogId(5002).Result;
            Assert.True(m_adapter.GetTemperatureLog(logId).Result.IsCategoryEquipment());
            var entries = m_adapter.GetEqpTemperatureLogEntries(logId).Result;
            var equipments = m_adapter.GetLookEquipments(logId).Result;
            // Sorts the list in place; afterwards the first entry's zone is 1006.
            Obnolia2Common.SortEquipmentList(entries);
            Assert.Equal(1006, entries[0].locationEquipment.zone.id);
            var freezer = Obnolia2Common.FindMatchingLookEquipmentListed(equipments, entries[1].locationEquipment.equipment);
            Assert.Equal("Freezer", freezer.GetName());
            Assert.True(freezer.IsEquipment);

            entries[1].SetTemperature(-18f, true, Obnolia2TemperatureReading.StatusCodeOnStandard, 0);
            // Equipment entries are wrapped in the sending type before saving; 0 is passed as the
            // timestamp here.
            var sending = entries.Select(e => new Obnolia2EqpTemperatureLogEntryForSending(e)).ToList();
            Assert.NotNull(m_adapter.SaveEqpTemperatureLogEntries(logId, 0, sending).Result);
            var saved = m_adapter.GetEqpTemperatureLogEntries(logId).Result;
            Assert.Equal(-18f, saved.Single(e => e.id == entries[1].id).readings[0].usrTemperature);
            // The untouched entry keeps its location equipment 601 through the save.
            Assert.Equal(601, saved.Single(e => e.id == entries[0].id).locationEquipment.id);
        }

        [Fact]
        public void LogStatusChangesAreReadBackAndShownOnTheRoutine()
        {
            SignIn();
            m_adapter.SetActiveLocation(101);
            long stamp = Obnolia2Common.LocalTimeToObnolia2Millis(DateTime.Now);
            // ChangeLogStatus returns the updated log. Completing it records the stamp passed in
            // and user 12, the signed-in manager in the server data.
            Assert.Equal("INPROGRESS", m_adapter.ChangeLogStatus(9002, stamp, Obnolia2Task.LogStatusInProgress).Result.status);
            Assert.Equal("INPROGRESS", m_adapter.GetTemperatureLog(9002).Result.status);
            var completed = m_adapter.ChangeLogStatus(9002, stamp, Obnolia2Task.LogStatusComplete).Result;
            Assert.Equal(stamp, completed.completedDateTime);
            Assert.Equal(12, completed.completedUserId);
            var task = m_adapter.GetDailyRoutine(DateTime.Now).Result.tasks.Single(t => t.id == 5002);
            // A routine fetched afterwards shows task 5002 as completed, so the status is kept on
            // the server.
            Assert.True(task.IsCompleted());
        }

        [Fact]
        public void OffStandardHistoryPreviousLogAndEquipmentAtLocation()
        {
            SignIn();
            m_adapter.SetActiveLocation(101);
            var tooCold = m_adapter.GetOffStandardEntries(102).Result;
            // With no previous entries, the answers come from the off-standard list alone: item
            // 701 tray 1 was too cold and tray 2 was not. With no earlier reading, the thermal
            // code is int.MaxValue.
            var utils = new Obnolia2OffStandardUtils(null, tooCold);
            Assert.True(utils.IsAnyTooCold(701, 1));
            Assert.False(utils.IsAnyTooCold(701, 2));
            Assert.Equal(int.MaxValue, utils.GetPreviousReadingThermalCode(701, 1));

            m_adapter.Data.Routine = m_adapter.GetDailyRoutine(DateTime.Now).Result;
            // Needs the routine set on Data first: task 5001's previous log is 9000, and 5002 has
            // none (0).
            Assert.Equal(9000, m_adapter.GetPreviousLogIdForRoutineTask(5001).Result);
            Assert.Equal(0, m_adapter.GetPreviousLogIdForRoutineTask(5002).Result);

            var explorer = new Obnolia2EquipmentExplorer();
            explorer.ParseText(m_adapter.GetAllEquipmentAtLocation(101).Result);
            Assert.Equal(2, explorer.Count());
            Assert.Equal("Walk-in cooler", explorer.GetEquipment()[0].equipment.equipmentType.name);
            // Parsing a single object instead of an equipment list throws and leaves the explorer
            // empty, so a failed parse also clears the earlier result.
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => explorer.ParseText("{\"id\":390}"));
            Assert.Equal(0, explorer.Count());
        }

        [Fact]
        public void CallsBeforeSignInAreRefused()
        {
            // Before sign-in the call returns null and reports "No user logged in" instead of
            // throwing.
            Assert.Null(m_adapter.GetDailyRoutine(DateTime.Now).Result);
            Assert.Contains("No user logged in", m_errors);
            var endpoints = new Obnolia2Endpoints();
            endpoints.SetHost(m_fixture.Server.BaseUrl.TrimEnd('/'));
            // A separate Obnolia2Endpoints with no token gets back a result whose data is 0 for
            // task 5001.
            Assert.Equal(0L, (long)endpoints.GetTaskLogId(DateTime.Now, 5001).Result.data);
        }
    }
}
