using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Biometric Repository Interface
	/// </summary>
	public interface IBiometricRepository
	{
		/// <summary>
		/// Adiconar FaceDto by Employee
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool AddFaceDtoByEmployee(FaceDto dto, Guid idEmployee);
		/// <summary>
		/// Obter lista de FaceDto por Employee
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<FaceDto> GetFaceDtoByEmployee(Guid idEmployee);
		/// <summary>
		/// Adiconar FaceVisibleLightDto by Employee
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool AddFaceVisibleLightDtoByEmployee(FaceVisibleLightDto dto, Guid idEmployee);
		/// <summary>
		/// Obter lista de FaceVisibleLightDto por Employee
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<FaceVisibleLightDto> GetFaceVisibleLightDtoByEmployee(Guid idEmployee);
		/// <summary>
		/// Adiconar FingerPrintDto by Employee
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool AddFingerPrintDtoByEmployee(FingerPrintDto dto, Guid idEmployee);
		/// <summary>
		/// Obter lista de FingerPrintDto por Employee
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<FingerPrintDto> GetFingerPrintDtoByEmployee(Guid idEmployee);
		/// <summary>
		/// Adiconar BioPhotoDto by Employee
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool AddBioPhotoDtoByEmployee(BioPhotoDto dto, Guid idEmployee);
		/// <summary>
		/// Obter lista de BioPhotoDto por Employee
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<BioPhotoDto> GetBioPhotoDtoByEmployee(Guid idEmployee);
		/// <summary>
		/// Adiconar RfidCardDto by Employee
		/// </summary>
		/// <param name="dto"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		bool AddRfidCardDtoByEmployee(RfidCardDto dto, Guid idEmployee);
		/// <summary>
		/// Obter lista de RfidCardDto por Employee
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<RfidCardDto> GetRfidCardDtoByEmployee(Guid idEmployee);
        /// <summary>
        /// Obter Rfid Card List Dto
        /// </summary>
        /// <param name="idEmployeesList"></param>
        /// <returns></returns>
        List<RfidCardDto> GetRfidCardListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Obter a lista de Rfid Card por número
		/// </summary>
		/// <param name="cardNumber"></param>
		/// <returns></returns>
		List<EmployeeRfidCardDto> GetEmployeeRfidCardDtoByCard(string cardNumber);
		/// <summary>
		/// Get QR Code list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="randomGeneration"></param>
		/// <returns></returns>
		List<EmployeeQRCodeDto> GetEmployeeQRCodeListDto(List<Guid> idEmployeesList, bool randomGeneration);
	}
}
