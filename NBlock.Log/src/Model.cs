/*
 * Plain classes for three kinds of log record (exception, operation and SQL) that are stored
 * through the MongoDB driver. Each maps Id to the document key and also carries CreateDate,
 * ProfilerId and IsDelete.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace NBlock.Log
{
	/// <summary>
	/// 异常日志
	/// </summary>
	public class ExceptionLogPoco
	{
		/// <summary>
		/// BsonId maps Id to the MongoDB _id field, so each value must be unique within its
		/// collection.
		/// </summary>
		[BsonId]
		public string Id { get; set; }

		public string ErrorClass { get; set; }

		public string ErrorFunction { get; set; }

		public string Detail { get; set; }

		public string StackInfo { get; set; }

		public DateTime CreateDate { get; set; }

		public string ProfilerId { get; set; }

		public bool IsDelete { get; set; }
	}

	/// <summary>
	/// 操作日志
	/// </summary>
	public class OperationLogPoco
	{
		/// <summary>
		/// Same _id mapping as the exception log.
		/// </summary>
		[BsonId]
		public string Id { get; set; }

		public string OperateName { get; set; }

		public string UserId { get; set; }

		public string UserName { get; set; }

		public string ClientIP { get; set; }

		public DateTime CreateDate { get; set; }
		
		public string ProfilerId { get; set; }

		public bool IsDelete { get; set; }
	}

	/// <summary>
	/// Sql操作日志
	/// </summary>
	public class SqlLogPoco
	{
		/// <summary>
		/// Same _id mapping as the exception log.
		/// </summary>
		[BsonId]
		public string Id { get; set; }

		public string Database { get; set; }

		public string Sql { get; set; }

		public string ProfilerId { get; set; }

		public DateTime CreateDate { get; set; }

		public bool IsDelete { get; set; }
	}
}
