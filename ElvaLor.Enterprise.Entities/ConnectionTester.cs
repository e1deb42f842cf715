/*
 * Checks whether a database can be reached with a given connection string and provider by opening
 * and closing one connection through a LogEntities context. An empty string means success. On
 * failure, the inner exception's message is returned when there is one, otherwise the exception's
 * own message.
 */
using System;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Entities
{
    public class ConnectionTester
    {
        public static string TestConnectionToServer(string connString, SqlProvider provider)
        {
            try
            {
                using (var entities = new LogEntities(connString, provider, false))
                {
                    entities.Database.OpenConnection();
                    entities.Database.CloseConnection();
                }
                return string.Empty;
            }
            catch (PostgresException se)
            {
                return se.InnerException?.Message ?? se.Message;
            }
            catch (SqlException se)
            {
                return se.InnerException?.Message ?? se.Message;
            }
            catch (Exception exc)
            {
                return exc.InnerException?.Message ?? exc.Message;
            }
        }
    }
}
