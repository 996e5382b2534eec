/*
 * Keeps chat messages, flower gifts and sender profiles in a SQLite file under the app's
 * persistent data path, opened once when the singleton is built. The public insert methods each
 * ensure all three tables exist, add the row, trim that key's history to under 100 rows by
 * deleting the oldest, and then insert or update the sender in userInfo. The public getters read
 * rows newest first by comparing the stored "yyyy-MM-dd HH:mm:ss" strings, which sort in time
 * order as text. Every statement runs through ExecuteQuery, which replaces the shared dbCommand
 * and returns an open reader that the caller must close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Linq;

public class SqliteManager : Singleton<SqliteManager> ,ICollectionSingleton {

	/// <summary>
	/// Per-key history cap used by InsertToChat and InsertToFlower; reaching it triggers deletion
	/// of one oldest row.
	/// </summary>
	protected  const int maxCount = 100;
	
	private SqliteConnection dbConnection;
	
	private SqliteCommand dbCommand;

	/// <summary>
	/// Connection string pointing at a database file in Application.persistentDataPath; it is used
	/// by the constructor.
	/// </summary>
	private string path = string.Format("Data Source= {0}/xuanwu.db",Application.persistentDataPath);

	public SqliteManager(){
        OpenDB(path);
	}
	//打开数据库
	protected  void OpenDB(string connectionString){
		// A failed open is only logged, so construction still completes and the connection object
		// keeps whatever state it reached.
		try{
			dbConnection = new SqliteConnection (connectionString);
			dbConnection.Open();
		}
		catch (Exception e){
			string temp = e.ToString();
			LogManager.instance.DebugLog(temp);
		}
	}
	//查询表数据
	protected  SqliteDataReader ExecuteQuery(string sqlQuery){
		// Each call creates a new command and overwrites dbCommand; the returned reader is left
		// open and is also used for non-query statements such as CREATE, INSERT and UPDATE.
		dbCommand = dbConnection.CreateCommand(); 
	
		dbCommand.CommandText = sqlQuery;

		SqliteDataReader reader = dbCommand.ExecuteReader(); 
		return reader; 
		
	}

	/// <summary>
	/// Same as the plain overload, but attaches named parameters, which the callers use for every
	/// free-text value (nicknames, message text, timestamps).
	/// </summary>
	protected  SqliteDataReader ExecuteQuery(string sqlQuery, params SqliteParameter[] parameters){
		dbCommand = dbConnection.CreateCommand(); 
	
		dbCommand.CommandText = sqlQuery;
		foreach (SqliteParameter parameter in parameters){
			dbCommand.Parameters.Add(parameter);
		}

		SqliteDataReader reader = dbCommand.ExecuteReader(); 
		return reader; 
	}

	//关闭数据库
	public  void CloseSqlConnection(){  
		dbCommand = null; 
		if (dbConnection != null){
			dbConnection.Close();   
		}
		dbConnection = null; 
	}
	//查表是否存在
	protected  bool IsThisTableHas(string tableName){

		bool temp = false;

		string sqlQuery = "SELECT COUNT(*) FROM sqlite_master where type='table' and name=@tableName";

		SqliteDataReader reader = ExecuteQuery(sqlQuery, new SqliteParameter("@tableName", tableName));

		// Reads COUNT(*) from sqlite_master; no row or a zero count both yield false.
		if (reader.Read()){
			if(reader.GetInt16(0)==0){
				temp = false;
			}else{
				temp = true ;
			}
		}
		reader.Close();

		return temp;
	}
	//创建用户表
	protected  void CreateUserTable(){
	
		string sqlQuery = string.Format("CREATE TABLE userInfo ( UserIndex INTEGER PRIMARY KEY NOT NULL , NickName TEXT NOT NULL ,Vip BLOB NOT NULL, VipNew BLOB NOT NULL)"
		                                );
		ExecuteQuery (sqlQuery).Close();
	}
	//创建聊天表
	protected void CreateChatTable(){
		string sqlQuery = string.Format("CREATE TABLE chatInfo (ChatType INTEGER NOT NULL,UserIndex INTEGER NOT NULL,SayText TEXT NOT NULL,SayTime TEXT NOT NULL,IsRead INTEGER NOT NULL)" 
		                                );
		ExecuteQuery (sqlQuery).Close();
	}       
	//创建送花表
	protected void CreateFloweTable(){
		string sqlQuery = string.Format("CREATE TABLE flowerInfo (UserIndex INTEGER NOT NULL, ItemCode INTEGER NOT NULL, SendNumber INTEGER NOT NULL,SendTime TEXT NOT NULL, IsRead INTEGER NOT NULL)"
		                                );
		ExecuteQuery (sqlQuery).Close();
	}
	//插入用户表数据
	protected  void InsertUserInfo(int userIndex,string nickName,byte vip,byte vipNew){
		// Numeric fields are formatted into the SQL text while the nickname goes in as @nickName.
		string sqlQuery = string.Format ("INSERT INTO userInfo (UserIndex,NickName,Vip,VipNew) VALUES ({0}, @nickName, {1}, {2})",
		                                  userIndex,vip,vipNew);
		SqliteDataReader reader = ExecuteQuery(sqlQuery, new SqliteParameter("@nickName", nickName));
		reader.Close();
	}
	//更新用户表数据
	protected  void UpdateUserInfo(int userIndex,string nickName,byte vip,byte vipNew){
		string sqlQuery = string.Format ("UPDATE userInfo SET NickName = @nickName, Vip = {1}, VipNew = {2} WHERE UserIndex = {0}",
		                                 userIndex, vip, vipNew);
		SqliteDataReader reader = ExecuteQuery(sqlQuery, new SqliteParameter("@nickName", nickName));
		reader.Close();
	}
	//删除聊天内容中最早的一条信息
	protected void DeleteChatInfo(int index,int userIndex){
		// Deletes exactly one row for the (ChatType, UserIndex) pair, the one with the earliest
		// SayTime, chosen through rowid.
		string sqlQuery = string.Format("Delete  FROM chatInfo where ChatType = {0} AND UserIndex = {1} and rowid  in (select rowid From chatInfo WHERE ChatType = {0} AND UserIndex = {1} " +
				"ORDER BY SayTime ASC,SayTime limit 1)",index,userIndex);
		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		reader.Close();
	}
	//插入聊天内容
	protected void InsertToChat(int index,int userIndex,string sayText,string timestr,bool isRead){
		// IsRead is stored as 1 or 0 in an INTEGER column.
		int isReadTemp = isRead==true?1:0;
		
		string sqlQuery = string.Format("INSERT INTO chatInfo (ChatType,UserIndex,SayText,SayTime,IsRead)" +
		                                "VALUES ({0}, {1}, @sayText, @sayTime, {2})",index,userIndex,isReadTemp);
		
		SqliteDataReader reader = ExecuteQuery(sqlQuery, new SqliteParameter("@sayText", sayText), new SqliteParameter("@sayTime", timestr));
		reader.Close();
		
		// Counts after inserting: with 99 rows stored, the insert makes 100, which meets maxCount,
		// so the oldest is removed and 99 remain; the count for a pair stays below 100 after each
		// call.
		sqlQuery = string.Format("SELECT COUNT(*) FROM chatInfo WHERE ChatType = {0} AND UserIndex = {1}",index,userIndex);
		
		SqliteDataReader read = ExecuteQuery(sqlQuery);
		
		if(read.Read()){
			if(read.GetInt16(0)>= maxCount){
				DeleteChatInfo(index,userIndex);
			}
		}
		read.Close();
	}
	//删除送花最早的一条
	protected void DeleteFlowerInfo(int userIndex){
	
			// Same oldest-row trimming as DeleteChatInfo, keyed by UserIndex alone.
			string sqlQuery = string.Format("DELETE FROM flowerInfo Where UserIndex = {0} AND rowid in (SELECT rowid FROM flowerInfo WHERE UserIndex = {0} ORDER BY SendTime ASC, SendTime limit 1)",userIndex);
			SqliteDataReader reader = ExecuteQuery(sqlQuery);
			reader.Close();
	}
	//插入送花表
	protected void InsertToFlower(int userIndex,int itemCode,int sendNumber,string sendTime,bool isRead){
			int isReadTemp = isRead ==true ?1 :0;
			string sqlQuery = string.Format("INSERT  INTO flowerInfo (UserIndex, ItemCode, SendNumber, SendTime, IsRead) VALUES ({0}, {1}, {2}, @sendTime, {3})",userIndex,itemCode,sendNumber,isReadTemp);
			SqliteDataReader reader = ExecuteQuery(sqlQuery, new SqliteParameter("@sendTime", sendTime));
			reader.Close();
	
			// Uses the same cap rule as chat, keyed per user.
			sqlQuery = string.Format("SELECT COUNT(*) FROM flowerInfo WHERE UserIndex = {0}",userIndex);
			SqliteDataReader read = ExecuteQuery(sqlQuery);
			if(read.Read()){
				if(read.GetInt16(0)>= maxCount){
					DeleteFlowerInfo(userIndex);
				}
			}
		read.Close();
	}

	protected void InsertOrUpdateUserInfo(int userIndex,string nickName,byte vip,byte vipNew){
		// Upsert by count: a positive COUNT(*) for the user updates the row, otherwise a new row
		// is inserted.
		string sqlQuery = string.Format("SELECT COUNT(*) FROM userInfo WHERE UserIndex = {0}",userIndex);

		SqliteDataReader reader = ExecuteQuery(sqlQuery);

		if(reader.Read()){
			if(reader.GetInt32(0)>0){
				UpdateUserInfo(userIndex,nickName,vip,vipNew);
			}else{
				InsertUserInfo(userIndex,nickName,vip,vipNew);
			}
		}
		reader.Close();
	}

	protected void CheckAndCreateChatTable(){

		if (!(IsThisTableHas("chatInfo"))){

			CreateChatTable();

		}

	}

	protected void CheckAndCreateUserTable(){
		if (!(IsThisTableHas ("userInfo"))) {
			CreateUserTable ();		
		}
	}
	
	protected void CheckAndCreateFlowerTable(){	
		if (!(IsThisTableHas ("flowerInfo"))) {
			CreateFloweTable();		
		}
	}

	/// <summary>
	/// Runs on every public insert, so callers need no separate setup step; each check costs one
	/// sqlite_master query.
	/// </summary>
	public void CreateTable(){
		CheckAndCreateChatTable ();
		CheckAndCreateUserTable();
		CheckAndCreateFlowerTable();
	}				
	//public interface
	public void InsertChatInfo(int index,int userIndex,string nickName,byte vip,byte vipNew,string sayText,DateTime timestr,bool isRead){
		
		CreateTable ();

		// The timestamp is stored as a sortable text string, which the ORDER BY and DELETE queries
		// rely on.
		InsertToChat (index, userIndex, sayText, timestr.ToString ("yyyy-MM-dd HH:mm:ss"),isRead);

		// The sender profile is refreshed after the message is stored, so the latest nickname and
		// VIP values win.
		InsertOrUpdateUserInfo (userIndex, nickName, vip, vipNew);

	}
	//public interface
	public List<int> GetChatKeyList(){

		// Non-negative chat types are collected in newest-first order of their latest message;
		// negative ones are gathered separately.
		List<int> allChatIndex = new List<int> ();
		List<int> presented = new List<int>();
		int temp;
		string sqlQuery = string.Format ("SELECT ChatType FROM chatInfo ORDER BY SayTime DESC");
		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		while(reader.Read()){
			temp = reader.GetInt32 (reader.GetOrdinal("ChatType"));
			if(temp>=0){
				if((allChatIndex.Contains(temp)==false)){
					allChatIndex.Add(temp);
				}
			}else{
				if((presented.Contains(temp)==false)){
					presented.Add(temp);
				}
			}

		}
		reader.Close();
		// Negative types are sorted ascending and placed before the rest; for rows of types 3, -1,
		// 5, 3, -2 the result is [-2, -1, 3, 5].
		presented.Sort ();
		allChatIndex.InsertRange (0, presented);
		return allChatIndex;
	}
	//public interface
	public void  InsertFlowerInfo(int userIndex,string nickName,byte vip,byte vipNew,int itemCode,int sendNumber,DateTime sendTime,bool isRead){
		
		CreateTable();
		
		InsertToFlower(userIndex,itemCode,sendNumber,sendTime.ToString ("yyyy-MM-dd HH:mm:ss"),isRead);

		InsertOrUpdateUserInfo(userIndex,nickName,vip,vipNew);

	}
	//public interface
	public List<int> GetUserIndexByFT(){
		List<int> tempUserIndex = new List<int>();
		// Yields each sender once, ordered by their most recent gift, because Contains skips
		// later, older rows.
		string sqlQuery = string.Format("SELECT UserIndex FROM flowerInfo ORDER BY SendTime DESC");
		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		while(reader.Read()){
			int UserIndexTemp = reader.GetInt32(reader.GetOrdinal("UserIndex"));
			if(tempUserIndex.Contains(UserIndexTemp)==false){
				tempUserIndex.Add(UserIndexTemp);
			}
		}
		reader.Close();
		return tempUserIndex;
	}
	//public interface
	public List<SendFlowerManager.SendFlower> GetAllSendList(int userIndex){
		List<SendFlowerManager.SendFlower> sendFlowerListTemp = new List<SendFlowerManager.SendFlower>();
		
		string sqlQuery = string.Format("SELECT * FROM flowerInfo WHERE UserIndex = {0} ORDER BY SendTime DESC",userIndex);
		
		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		
		while(reader.Read()){
			
			SendFlowerManager.SendFlower sendFTmp = new SendFlowerManager.SendFlower();
			
			sendFTmp.userIndex = reader.GetInt32(reader.GetOrdinal("UserIndex"));
			sendFTmp.itemCode = reader.GetInt32(reader.GetOrdinal("ItemCode"));
			// SendNumber is read as a 16-bit value and the stored timestamp text is parsed back
			// with DateTime.Parse.
			sendFTmp.sendNumber = reader.GetInt16(reader.GetOrdinal("SendNumber"));
			sendFTmp.sendTime= DateTime.Parse(reader.GetString(reader.GetOrdinal("SendTime")));
			sendFTmp.isRead = (reader.GetInt16(reader.GetOrdinal("IsRead")) ==1) ? true :false;
			
			sendFlowerListTemp.Add(sendFTmp);
		}
		reader.Close();
		return sendFlowerListTemp;
	}
	//public interface
	public void UpdateFlowerInfo(int userIndex){
		// Marks every gift from this user as read in one statement.
		string sqlQuery = string.Format("UPDATE flowerInfo SET IsRead = {0} WHERE UserIndex = {1}",1,userIndex);
		
		SqliteDataReader reader = ExecuteQuery(sqlQuery);

		reader.Close();
	}
	//public interface
	public ChatHallManager.ChatHallData GetLastChatData(int index){
		// When no row exists for the type, the freshly constructed default object is returned
		// unchanged.
		ChatHallManager.ChatHallData lastChatData = new ChatHallManager.ChatHallData ();
		
		string sQuery = string.Format("SELECT * FROM chatInfo WHERE ChatType = {0} ORDER BY SayTime DESC,SayTime limit 1",index);
		
		SqliteDataReader reader = ExecuteQuery (sQuery);
		
		if(reader.Read()){
			lastChatData.index = reader.GetInt32(reader.GetOrdinal("ChatType"));
			lastChatData.userIndex = reader.GetInt32(reader.GetOrdinal("UserIndex"));
			lastChatData.sayText = reader.GetString(  reader.GetOrdinal("SayText"));
			lastChatData.time = DateTime.Parse(reader.GetString(  reader.GetOrdinal("SayTime")));
			lastChatData.isRead = (reader.GetInt16(reader.GetOrdinal("IsRead")) == 1 ) ? true : false;
		}
		reader.Close();
		return lastChatData;
	}
	//public interface
	public List<ChatHallManager.ChatHallData> GetAllChatData(int index){
		List<ChatHallManager.ChatHallData> chatDataTmp = new List<ChatHallManager.ChatHallData>();
		
		string sQuery = string.Format("SELECT * FROM chatInfo WHERE ChatType = {0} ORDER BY SayTime DESC",index);
		
		SqliteDataReader reader = ExecuteQuery (sQuery);
		
		while(reader.Read()){
			ChatHallManager.ChatHallData chTmp = new ChatHallManager.ChatHallData();
			chTmp.index = reader.GetInt32(reader.GetOrdinal("ChatType"));
			chTmp.userIndex = reader.GetInt32(reader.GetOrdinal("UserIndex"));
			chTmp.sayText = reader.GetString(  reader.GetOrdinal("SayText"));
			chTmp.time = DateTime.Parse(reader.GetString(  reader.GetOrdinal("SayTime")));
			chTmp.isRead = (reader.GetInt16(reader.GetOrdinal("IsRead")) == 1 ) ? true : false;
			
			chatDataTmp.Add(chTmp);
		}
		reader.Close();
		return chatDataTmp;
	}
	//public interface
	public void UpdateChatInfo(int index){
		// Marks all messages of the chat type as read, regardless of sender.
		string sqlQuery = string.Format("UPDATE chatInfo SET IsRead = {0} WHERE ChatType = {1}",1,index);
		
		SqliteDataReader reader= ExecuteQuery (sqlQuery);
		
		reader.Close();
	}
	//public interface
	public ChatHallManager.UserInfo GetUserInfo(int userIndex){
		// An unknown user yields a default UserInfo instead of null.
		ChatHallManager.UserInfo userInfo = new ChatHallManager.UserInfo(); 
		string sqlQuery = string.Format("SELECT * FROM userInfo WHERE UserIndex = {0}",userIndex);
		
		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		
		if(reader.Read()){
			userInfo.nickName = reader.GetString(reader.GetOrdinal("NickName"));
			userInfo.vip = reader.GetByte(reader.GetOrdinal("Vip"));
			userInfo.vipNew = reader.GetByte(reader.GetOrdinal("VipNew"));
		}
		reader.Close();
		return userInfo ;
	}
	//public interface
	public Dictionary<int, ChatHallManager.UserInfo> GetAllUserInfo(){
		Dictionary<int, ChatHallManager.UserInfo> tmp = new Dictionary<int, ChatHallManager.UserInfo>();
		string sqlQuery = string.Format("SELECT * FROM userInfo");

		SqliteDataReader reader = ExecuteQuery(sqlQuery);
		
		while(reader.Read()){
			ChatHallManager.UserInfo userInfo = new ChatHallManager.UserInfo(); 
			userInfo.nickName = reader.GetString(reader.GetOrdinal("NickName"));
			userInfo.vip = reader.GetByte(reader.GetOrdinal("Vip"));
			userInfo.vipNew = reader.GetByte(reader.GetOrdinal("VipNew"));
			int userIndex = reader.GetInt32(reader.GetOrdinal("UserIndex"));
			// Keeps the first row seen for each user index and skips later duplicates.
			if(tmp.ContainsKey(userIndex)==false){
				tmp.Add(userIndex,userInfo);
			}
		}
		reader.Close();
		
		return tmp;
	}
}
