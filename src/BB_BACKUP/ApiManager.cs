using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public partial class ApiManager : Singleton<ApiManager>
{
}
