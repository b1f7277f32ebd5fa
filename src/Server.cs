/*
 * Provides key-value storage over Unity PlayerPrefs. Each value is stored as its ToString text and
 * saved immediately. ControlledLocalData reads keys back as strings or ints, returning defaults
 * for missing keys.
 */
using UnityEngine;

public class BaseLocalData {
	public BaseLocalData() {

	}

	public virtual void create(){
		throw new System.Exception("This method should been overrided by child of class");
	}
	public virtual void destroy(){
		throw new System.Exception("This method should been overrided by child of class");
	}

	protected object read(string key){
        return PlayerPrefs.GetString(key);
	}
	protected void write(string key, object value){
        PlayerPrefs.SetString(key, value.ToString());
        PlayerPrefs.Save();
    }

	protected bool exists(string key){
        return PlayerPrefs.HasKey(key);
	}
}

public class ControlledLocalData : BaseLocalData {
	public ControlledLocalData (){

	}

	public void update(string key, object value){
		write(key,value);
	}

	public string selectString(string key){
		if(!exists(key)){
			return string.Empty;
		}
		return read(key).ToString();
	}
	public int selectInt(string key){
		if(!exists(key)){
			return 0;
		}
		// Throws a FormatException if the stored text is not an integer, for example a key that
		// was written as "abc".
		return int.Parse(read(key).ToString());
	}

	public override void create(){

	}
	public override void destroy(){

	}
}
