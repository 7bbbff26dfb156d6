// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public static class UsersController
{
	public static string currentUserName;
	public static int usersCount;
	public static Action<string> OnChangeUserEvent;
	public static bool CanCreate(string name) { return default(bool); }
	public static bool CanDelete(string name) { return default(bool); }
	public static void CreateUser(string name) { }
	public static void DeleteUser(string name) { }
	public static void SelectUser(string name) { }
	public static List<string> GetUsersList() { return default(List<string>); }
}
