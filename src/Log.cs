/*
 * Declares three enums that name message kinds, logged user actions and message delivery
 * directions.
 */
namespace Log
{
	public enum MessageType {Wellcome, BirthDay,Insurance,Credit,RollCall,Info,Admin}
	public enum LogType{Add,Edit,Delete,Find,Login,Print,Logout,ChangePassword,OpenRollCallCoach,OpenCapacity,OpenGate,OpenLock}
	public enum Delivery_Type{ToMember,FromMember,All}
}
