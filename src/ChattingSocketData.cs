/*
 * Holds one serializable chat message with sender id, protocol, payload text and time. The
 * constructor casts an int to the protocol enum, and ResetData blanks every field.
 */
using UnityEngine;

[System.Serializable]
public class ChattingSocketData {
	public string userId;
	public CHATTING_PROTOCOL protocol;
	public string data;
	public string time;

	// 생성자
	public ChattingSocketData(string _user = "", int _protocol = 0, string _data = "", string _time = ""){
		userId = _user;
		protocol = (CHATTING_PROTOCOL)_protocol;
		data = _data;
		time = _time;
	}

	// 초기화
	public void ResetData() {
		userId = string.Empty;
		protocol = CHATTING_PROTOCOL.NONE;
		data = string.Empty;
		time = string.Empty;
	}
}
