using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Chat Repository Interface
	/// </summary>
	public interface IChatRepository
	{
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		List<ChatConversationAggregateDto> GetChatConversationsByEmployee(Guid idEmployees);
		/// <summary>
		/// Create
		/// </summary>
		/// <param name="name"></param>
		/// <param name="creatorId"></param>
		/// <param name="participantIds"></param>
		/// <returns></returns>
		Guid CreateGroupConversation(string name, Guid creatorId, List<Guid> participantIds);
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idConversation"></param>
		/// <returns></returns>
		List<ChatConversationParticipantDto> GetChatConversationParticipants(Guid idConversation);
		/// <summary>
		/// Valida
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool IsUserInConversation(Guid idConversation, Guid idEmployee);
		/// <summary>
		/// Adiciona
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="idEmployee"></param>
		/// <param name="isAdmin"></param>
		/// <returns></returns>
		bool AddParticipantToConversation(Guid idConversation, Guid idEmployee, bool isAdmin);
		/// <summary>
		/// Remove
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool RemoveParticipantFromConversation(Guid idConversation, Guid idEmployee);
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="skip"></param>
		/// <param name="take"></param>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		List<ChatMessageDto> GetChatConversationMessages(Guid idConversation, int skip, int take, Guid idEmployees);
		/// <summary>
		/// Save
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="idEmployeeSender"></param>
		/// <param name="content"></param>
		/// <returns></returns>
		Guid SaveChatMessage(Guid idConversation, Guid idEmployeeSender, string content);
		/// <summary>
		/// MarkAllConversationMessagesAsRead
		/// </summary>
		/// <param name="idConversation"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool MarkAllConversationMessagesAsRead(Guid idConversation, Guid idEmployee);
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		int GetTotalUnreadMessagesCount(Guid idEmployee);
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idMessage"></param>
		/// <returns></returns>
		List<ChatAttachmentDto> GetChatMessageAttachments(Guid idMessage);
		/// <summary>
		/// Save
		/// </summary>
		/// <param name="idMessage"></param>
		/// <param name="fileName"></param>
		/// <param name="fileBytes"></param>
		/// <param name="fileSize"></param>
		/// <param name="fileType"></param>
		/// <returns></returns>
		Guid SaveChatAttachment(Guid idMessage, string fileName, byte[] fileBytes, int fileSize, string fileType);
		/// <summary>
		/// Create
		/// </summary>
		/// <param name="conversationName"></param>
		/// <param name="idEmployeeCurrent"></param>
		/// <param name="idEmployeeTarget"></param>
		/// <returns></returns>
		Guid CreatePrivateConversation(string conversationName, Guid idEmployeeCurrent, Guid idEmployeeTarget);
		/// <summary>
		/// Get
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <param name="all"></param>
		/// <returns></returns>
		List<MailBoxDto> GetMailBoxListDtoByEmployee(Guid idEmployees, bool all);
	}
}
