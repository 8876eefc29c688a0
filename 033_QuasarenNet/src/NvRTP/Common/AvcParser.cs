/*
 * Static helpers for H.264 and HEVC bitstreams: exp-Golomb decoding over a BitStream, sequence
 * parameter set parsing, and start-code search to find a NAL unit in a byte buffer. A caller
 * typically locates a unit with FindNal or FindNalIndex, then hands the buffer and offset to
 * H264_SPS.FromBinary or HEVC_SPS.FromBinary. Those build a BitStream at the bit offset and read
 * fields in syntax order through UE, SE and fixed-width reads, and Width and Height derive the
 * picture size from the result. The two parsers fail differently: the H.264 one returns null on
 * the first failed try-style read, while the HEVC one catches any exception and reports false.
 */
using System;
using System.Linq;

namespace Quasaren.Net.NvRTP.Common
{
	public static class AvcParser
	{
		/// <summary>
		/// Three-byte start code 00 00 01 searched for by FindNal, FindNalIndex and
		/// BeginsWithNalIndicator; a four-byte 00 00 00 01 code contains it in its last three
		/// bytes.
		/// </summary>
		public static readonly byte[] NAL_INDICATOR = new byte[] { 0x00, 0x00, 0x01 };

		/// <summary>
		/// Returns an exp-golomb encoded value
		/// </summary>
		/// <param name="bs">A byte array with at least one bit left.</param>
		/// <returns></returns>
		public static int ExpGolomb(BitStream bs)
		{
			// M counts leading zero bits: each ReadBit that returns false adds one, and the loop
			// ends on the first 1 bit, so M starts at -1 to cancel the increment made for that
			// terminating bit.
			int M = -1;
			int INFO = 0;

			bool bDone = false;
			int codeNum = 0;
			while (!bDone)
			{
				bDone = bs.ReadBit();
				M++;
			}
			// With M zero the codeword was a lone 1 bit and codeNum stays 0; otherwise the next M
			// bits form INFO and codeNum = 2^M - 1 + INFO. Example: bits 00111 give M = 2, INFO =
			// 3, codeNum = 3 + 3 = 6.
			if (M > 0)
			{
				INFO = bs.ReadValue(M);
				codeNum = (int)Math.Pow(2, Convert.ToDouble(M)) - 1 + INFO;
			}
			return codeNum;
		}

		/// <summary>
		/// Try-style form: any exception thrown by ExpGolomb is swallowed, result is set to 0 and
		/// false is returned, which is how H264_SPS.FromBinary turns a failed read into null.
		/// </summary>
		public static bool ExpGolomb(BitStream bs, out int result)
		{
			try
			{
				result = ExpGolomb(bs);
			}
			catch (Exception)
			{
				result = 0;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Wrapper for ExpGolomb method.
		/// Returns an unsigned exp-golomb encoded value
		/// </summary>
		/// <param name="bs">A byte array with at least one bit left.</param>
		/// <returns></returns>
		public static int UE(BitStream bs)
		{
			return ExpGolomb(bs);
		}

		public static bool UE(BitStream bs, out int codeNum)
		{
			return ExpGolomb(bs, out codeNum);
		}

		/// <summary>
		/// Return a signed exp-golomb encoded value
		/// </summary>
		/// <param name="bs"></param>
		/// <returns></returns>
		public static int SE(BitStream bs)
		{
			// Maps codeNum k to (-1)^(k+1) * ceil(k/2), so codes 0, 1, 2, 3, 4 become 0, 1, -1, 2,
			// -2: odd codes are positive and even codes negative.
			int code = ExpGolomb(bs);
			code = (int)(Math.Pow(-1, (int)(Convert.ToDouble(code) + 1)) * (int)Math.Ceiling(code / 2d));
			return code;
		}

		/// <summary>
		/// Return a signed exp-golomb encoded value
		/// </summary>
		/// <param name="bs"></param>
		/// <returns></returns>
		public static bool SE(BitStream bs, out int codeNum)
		{
			// Applies the same mapping as SE(BitStream) only when the read succeeded; on failure
			// codeNum keeps the 0 set by ExpGolomb(bs, out).
			if (ExpGolomb(bs, out codeNum))
			{
				codeNum = (int)(Math.Pow(-1, (int)(Convert.ToDouble(codeNum) + 1)) * (int)Math.Ceiling(codeNum / 2d));
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Holds H.264 quantisation scaling lists: six 16-entry lists for 4x4 blocks and six
		/// 64-entry lists for 8x8 blocks, all zero until scaling_list fills the ones flagged
		/// present.
		/// </summary>
		public class ScalingList
		{
			public int[][] ScalingList4x4 = new int[6][];
			public int[][] ScalingList8x8 = new int[6][];

			public ScalingList()
			{
				for (int i = 0; i < 6; i++)
				{
					ScalingList4x4[i] = new int[16]; 
					ScalingList8x8[i] = new int[64]; 
				}
			}
		}
		

		/// <summary>
		/// Holds the fields of an H.264 sequence parameter set as filled by FromBinary; any field
		/// the parse doesn't reach keeps the default declared here.
		/// </summary>
		public class H264_SPS
		{
			public byte profile_idc;
			public bool constraint_set0_flag;
			public bool constraint_set1_flag;
			public bool constraint_set2_flag;
			public bool constraint_set3_flag;

			public byte level_idc;
			public int seq_parameter_set_id;

			public int chroma_format_idc = 0;
			public bool residual_colour_transform_flag=false;
			public int bit_depth_luma_minus8=0;
			public int bit_depth_chroma_minus8=0;
			public bool qpprime_y_zero_transform_bypass_flag=false;
			public bool seq_scaling_matrix_present_flag=false;
			/// <summary>
			/// One flag per scaling list in read order: indices 0 to 5 for the 4x4 lists, 6 and 7
			/// for the first two 8x8 lists.
			/// </summary>
			public bool[] seq_scaling_list_present_flag=new bool[8];

			public int log2_max_frame_num_minus4 = 0;
			public int pic_order_cnt_type = 0;

			public int log2_max_pic_order_cnt_lsb_minus4 = 0;
			public bool delta_pic_order_always_zero_flag = false;
			public int offset_for_non_ref_pic = 0;
			public int offset_for_top_to_bottom_field = 0;
			public int num_ref_frames_in_pic_order_cnt_cycle = 0;

			public int num_ref_frames = 0;
			public bool gaps_in_frame_num_value_allowed_flag = false;

			public int pic_width_in_mbs_minus1 = 0;
			public int pic_height_in_map_units_minus1 = 0;
			public bool frame_mbs_only_flag = false;
			public bool mb_adaptive_frame_field_flag = false;
			public bool direct_8x8_inference_flag = false;
			public bool frame_cropping_flag = false;
			public int frame_crop_left_offset = 0;
			public int frame_crop_right_offset = 0;
			public int frame_crop_top_offset = 0; 
			public int frame_crop_bottom_offset = 0;

			public bool vui_parameters_present_flag = false;

			/// <summary>
			/// Set by scaling_list when the first delta of a list brings the scale to 0; that list
			/// then holds the starting value 8 in every entry.
			/// </summary>
			public bool[] UseDefaultScalingMatrix4x4Flag = new bool[6];
			public bool[] UseDefaultScalingMatrix8x8Flag = new bool[6];

			/// <summary>
			/// Stays null unless seq_scaling_matrix_present_flag was read as set.
			/// </summary>
			public ScalingList scalingLists;
        

			public int Width
			{
				get
				{
					// Macroblocks are 16 samples wide and each crop unit removes 2 samples.
					// Example: pic_width_in_mbs_minus1 = 119 gives 120 * 16 = 1920.
					int width = (pic_width_in_mbs_minus1 + 1) * 16;

					if (frame_cropping_flag)
					{
						width -= (frame_crop_left_offset * 2) + (frame_crop_right_offset * 2);
					}
					return width;
				}
			}

			public int Height
			{
				get
				{
					// A map unit covers two macroblock rows when frame_mbs_only_flag is clear,
					// hence the factor 2 - flag. Example: minus1 = 67 with the flag set gives 68 *
					// 16 = 1088, and a bottom crop of 4 then removes 4 * 2 * 1 = 8, leaving 1080.
					int height = (pic_height_in_map_units_minus1 + 1) * (2 - (frame_mbs_only_flag ? 1 : 0)) * 16;

					if (frame_cropping_flag)
					{
						// Crop offsets are scaled by 2 and, when frame_mbs_only_flag is clear, by
						// 2 again, matching the doubled height above.
						height -= ((frame_crop_top_offset * 2) + (frame_crop_bottom_offset * 2)) * (2 - (frame_mbs_only_flag ? 1 : 0));
					}
					return height;
				}
			}


			/// <summary>
			/// Reads SPS fields in bitstream order from byte startIndex, and the first byte read is
			/// profile_idc, so startIndex must point past the NAL header byte. The first failed
			/// read returns null and discards the partly filled object.
			/// </summary>
			public static H264_SPS FromBinary(byte[] buffer, int startIndex)
			{
				H264_SPS p = new H264_SPS();
				// BitStream takes its start position in bits, hence startIndex * 8.
				BitStream bs = new BitStream(buffer, (startIndex * 8));
				int i = 0;

				//Get fields up through field 3
				if (!bs.Read(8, out i)) return null;
				p.profile_idc = Convert.ToByte(i);
				if (!bs.Read(1, out i)) return null;
				p.constraint_set0_flag = Convert.ToBoolean(i);
				if (!bs.Read(1, out i)) return null;
				p.constraint_set1_flag = Convert.ToBoolean(i);
				if (!bs.Read(1, out i)) return null;
				p.constraint_set2_flag = Convert.ToBoolean(i);
				if (!bs.Read(1, out i)) return null;
				p.constraint_set3_flag = Convert.ToBoolean(i);
				if (!bs.Read(4, out i)) return null; //reserved
				if (!bs.Read(8, out i)) return null;
				p.level_idc = Convert.ToByte(i);
				// Consumes the exp-Golomb value that follows level_idc into the scratch variable
				// i.
				if (!UE(bs, out i)) return null;

				//If the previously extracted parameter is equal 100, 110, 122 or 144 ... 
				if (!(p.profile_idc != 100 && p.profile_idc != 110 && p.profile_idc != 122) || p.profile_idc == 144)
				{

					// chroma_format_idc specifies the chroma sampling relative to the luma sampling as specified in clause 6.2.
					if (!UE(bs, out p.chroma_format_idc)) return null;

					// The colour-transform flag is coded only for chroma_format_idc 3; reading it
					// in any other case would shift every later field.
					if (p.chroma_format_idc == 3)
					{
						// specifies whether the three colour components of the 4:4:4 chroma format 
						// are coded separately.
						if (!bs.Read(1, out i)) return null;
						p.residual_colour_transform_flag = Convert.ToBoolean(i);
					}

					// specifies the bit depth of the samples of the luma array and the value of the luma 
					// quantization parameter range offset QpBdOffsetY

					if (!UE(bs, out p.bit_depth_luma_minus8)) return null;

					if (!UE(bs, out p.bit_depth_chroma_minus8)) return null;

					if (!bs.Read(1, out i)) return null;
					p.qpprime_y_zero_transform_bypass_flag = Convert.ToBoolean(i);

					// specifies whether the scaling may be applied. 
					if (!bs.Read(1, out i)) return null;
					p.seq_scaling_matrix_present_flag = Convert.ToBoolean(i);
					if (p.seq_scaling_matrix_present_flag)
					{
						// The lists are allocated only here, and scaling_list writes into these
						// preallocated arrays in place.
						p.scalingLists = new ScalingList();
						// iterate to get 6 4x4 and 2 8x8 scaling lists
						for (int z = 0; z < 8; z++)
						{
							// seq_scaling_list_present_flag[i] equal to 1 specifies that the 
							// syntax structure for the scaling list i is present(for i < 6, 4x4
							// otherwise 8x8).
							if (!bs.Read(1, out i)) return null;
							p.seq_scaling_list_present_flag[z] = Convert.ToBoolean(i);
							//The variable ScalingList4x4[i][k] with k = 0..15 specifies the elements of the scaling list for the 4x4 submatrix with index i, 
							//where i=0..5 corresponds to Intra-prediction 4x4 for Y, U, V and Inter-prediction 4x4 for Y, U, V components respectively; 
							//while also specifies the elements of the scaling list for the 8x8 submatrix, where ScalingList8x8[i-6][k] with i=6..7 , k=0..63 corresponds to Intra-prediction 8x8, Inter-prediction 8x8 respectively.
							if (p.seq_scaling_list_present_flag[z])
								if (z < 6)
								{
									// A failure inside scaling_list aborts the whole parse.
									if (!scaling_list(bs, ref p.scalingLists.ScalingList4x4[z], 16, ref p.UseDefaultScalingMatrix4x4Flag[z])) return null;
								}
								else
								{
									// Index z - 6 maps the seventh and eighth lists onto
									// ScalingList8x8[0] and [1]; slots 2 to 5 of that array stay
									// zero.
									if (!scaling_list(bs, ref p.scalingLists.ScalingList8x8[z - 6], 64, ref p.UseDefaultScalingMatrix8x8Flag[z - 6])) return null;
								}
						}
					}
				}

				// specifies the value of the variable log2_max_frame_num
				if (!UE(bs, out p.log2_max_frame_num_minus4)) return null;

				if (!UE(bs, out p.pic_order_cnt_type)) return null;
				// Which fields follow depends on pic_order_cnt_type: type 0 carries one lsb
				// length, type 1 carries the offsets below, and any other type carries none.
				if (p.pic_order_cnt_type == 0)
				{
					// specifies the value of the variable MaxPicOrderCntLsb
					if (!UE(bs, out p.log2_max_pic_order_cnt_lsb_minus4)) return null;
				}

				else if (p.pic_order_cnt_type == 1)
				{
					// specifies how to derive picture order count values from the delta_pic_order_cnt_bottom 
					// and delta_pic_order_cnt[0] syntax elements, as specified in clause 8.2.1.2.
					if (!bs.Read(1, out i)) return null;
					p.delta_pic_order_always_zero_flag = Convert.ToBoolean(i);

					// These syntax elements are used in the decoding process for picture order count as 
					// specified in clause 8.2.1.2
					if (!SE(bs, out p.offset_for_non_ref_pic)) return null;
					if (!SE(bs, out p.offset_for_top_to_bottom_field)) return null;

					// specifies the number of elements in the frame_num_offset_for_ref_frame[i] syntax.
					if (!UE(bs, out p.num_ref_frames_in_pic_order_cnt_cycle)) return null;
					// A count outside 0 to 255 is treated as a corrupt stream and gives null,
					// which also bounds the loop below.
					if (p.num_ref_frames_in_pic_order_cnt_cycle < 0 || p.num_ref_frames_in_pic_order_cnt_cycle > 255) return null;

					// frame_num_offset_for_ref_frame[i] is used in the decoding process for picture 
					// order count as specified in clause 8.2.1.2.
					for (int z = 0; z < p.num_ref_frames_in_pic_order_cnt_cycle; z++)
					{
						// Each per-frame offset is read only to advance the stream; the values are
						// not kept.
						if (!SE(bs, out i)) return null;
					}
				}

				// specifies the maximum number of short-term and long-term reference frames, 
				// complementary reference field pairs, and non-paired reference fields that 
				// may be used by the decoding process for inter prediction of any picture in 
				// the sequence. The value of num_ref_frames shall be in the range of 0 to MaxDpbSize, 
				if (!UE(bs, out p.num_ref_frames)) return null;

				// specifies the allowed values of frame_num.
				if (!bs.Read(1, out i)) return null;
				p.gaps_in_frame_num_value_allowed_flag = Convert.ToBoolean(i);

				// specifies the width and height of the picture in macroblocks / map units
				if (!UE(bs, out p.pic_width_in_mbs_minus1)) return null;
				if (!UE(bs, out p.pic_height_in_map_units_minus1)) return null;
				if (!bs.Read(1, out i)) return null;
				p.frame_mbs_only_flag = Convert.ToBoolean(i);
				// mb_adaptive_frame_field_flag is coded only when field macroblocks are allowed;
				// otherwise it stays false.
				if (!p.frame_mbs_only_flag)
				{
					// specifies the use of switching between frame and field macroblocks within pictures
					if (!bs.Read(1, out i)) return null;
					p.mb_adaptive_frame_field_flag = Convert.ToBoolean(i);
				}

				if (!bs.Read(1, out i)) return null;
				p.direct_8x8_inference_flag = Convert.ToBoolean(i);

				if (!bs.Read(1, out i)) return null;
				p.frame_cropping_flag = Convert.ToBoolean(i);
				// Crop offsets are present only when the flag is set; otherwise they stay 0 and
				// Width and Height apply no cropping.
				if (p.frame_cropping_flag)
				{
					if (!UE(bs, out p.frame_crop_left_offset)) return null;
					if (!UE(bs, out p.frame_crop_right_offset)) return null;
					if (!UE(bs, out p.frame_crop_top_offset)) return null;
					if (!UE(bs, out p.frame_crop_bottom_offset)) return null;
				}

				if (!bs.Read(1, out i)) return null;
				p.vui_parameters_present_flag = Convert.ToBoolean(i);
				// Parsing stops at vui_parameters_present_flag; the VUI block and anything after
				// it are not read.
				return p;
			}
		}

		/// <summary>
		/// Holds the fields of an HEVC sequence parameter set. FromBitstream fills them up to
		/// num_short_term_ref_pic_sets, and the rest keep their defaults or stay null.
		/// </summary>
		public class HEVC_SPS
		{
			#region HEVC SPS Members
			public int sps_video_parameter_set_id;
			public int sps_max_sub_layers_minus1;
			public bool sps_temporal_id_nesting_flag;
			public int sps_seq_parameter_set_id;
			public int chroma_format_idc;
			public bool separate_colour_plane_flag;
			public int pic_width_in_luma_samples;
			public int pic_height_in_luma_samples;
			public bool conformance_window_flag;
			public int conf_win_left_offset;
			public int conf_win_right_offset;
			public int conf_win_top_offset;
			public int conf_win_bottom_offset;
			public int bit_depth_luma_minus8;
			public int bit_depth_chroma_minus8;
			public int log2_max_pic_order_cnt_lsb_minus4;
			public bool sps_sub_layer_ordering_info_present_flag;
			public int[] sps_max_dec_pic_buffering_minus1;
			public int[] sps_max_num_reorder_pics;
			public int[] sps_max_latency_increase_plus1;
			public int log2_min_luma_coding_block_size_minus3;
			public int log2_diff_max_min_luma_coding_block_size;
			public int log2_min_transform_block_size_minus2;
			public int log2_diff_max_min_transform_block_size;
			public int max_transform_hierarchy_depth_inter;
			public int max_transform_hierarchy_depth_intra;
			public bool scaling_list_enabled_flag;
			public bool sps_scaling_list_data_present_flag;
			public bool amp_enabled_flag;
			public bool sample_adaptive_offset_enabled_flag;
			public bool pcm_enabled_flag;
			public int pcm_sample_bit_depth_luma_minus1;
			public int pcm_sample_bit_depth_chroma_minus1;
			public int log2_min_pcm_luma_coding_block_size_minus3;
			public int log2_diff_max_min_pcm_luma_coding_block_size;
			public bool pcm_loop_filter_disabled_flag;
			public int num_short_term_ref_pic_sets;
			public bool long_term_ref_pics_present_flag;
			public int num_long_term_ref_pics_sps;
			public int[] lt_ref_pic_poc_lsb_sps;
			public bool[] used_by_curr_pic_lt_sps_flag;
			public bool sps_temporal_mvp_enabled_flag;
			public bool strong_intra_smoothing_enabled_flag;
			public bool vui_parameters_present_flag;
			public bool sps_extension_flag;
			public bool sps_extension_data_flag;

			public int general_profile_space;
			public bool general_tier_flag;
			public int general_profile_idc;
			public bool[] general_profile_compatibility_flag;
			public bool general_progressive_source_flag;
			public bool general_interlaced_source_flag;
			public bool general_non_packed_constraint_flag;
			public bool general_frame_only_constraint_flag;
			public byte[] general_reserved_zero_44bits;
			public int general_level_idc;
			public bool[] sub_layer_profile_present_flag;
			public bool[] sub_layer_level_present_flag;
			public byte[] reserved_zero_2bits;
			public byte[] sub_layer_profile_space;
			public bool[] sub_layer_tier_flag;
			public byte[] sub_layer_profile_idc;
			public bool[][] sub_layer_profile_compatibility_flag;
			public bool[] sub_layer_progressive_source_flag;
			public bool[] sub_layer_interlaced_source_flag;
			public bool[] sub_layer_non_packed_constraint_flag;
			public bool[] sub_layer_frame_only_constraint_flag;
			public byte[] sub_layer_reserved_zero_44bits;
			public byte[] sub_layer_level_idc;

			public bool[,] scaling_list_pred_mode_flag;
			public int[,] scaling_list_pred_matrix_id_delta;
			public int[,] scaling_list_dc_coef_minus8;
			public int scaling_list_delta_coef;
			public int[,,] ScalingList;

			public bool inter_ref_pic_set_prediction_flag;
			public int delta_idx_minus1;
			public bool delta_rps_sign;
			public int abs_delta_rps_minus1;
			public bool[] used_by_curr_pic_flag;
			public bool[] use_delta_flag;
			public int num_negative_pics;
			public int num_positive_pics;
			public int[] delta_poc_s0_minus1;
			public bool[] used_by_curr_pic_s0_flag;
			public int[] delta_poc_s1_minus1;
			public bool[] used_by_curr_pic_s1_flag;
			#endregion HEVC SPS Members

			/// <summary>
			/// Expects startIndex at the two-byte HEVC NAL header. It consumes one forbidden bit, a
			/// 6-bit unit type, a 6-bit layer id and a 3-bit temporal id before the SPS body. Only
			/// unit type 33, the SPS type, is parsed; any other type or a failed body parse yields
			/// null.
			/// </summary>
			public static HEVC_SPS FromBinary(byte[] buffer, int startIndex)
			{
				HEVC_SPS sps = new HEVC_SPS();
				BitStream bs = new BitStream(buffer, startIndex * 8);
				bs.ReadBit();
				int type = bs.ReadValue(6);
				bs.ReadValue(6); // layer id

				bs.ReadValue(3);
				if (type == 33)
					if (sps.FromBitstream(bs))
						return sps;

				return null;
			}

			/// <summary>
			/// Scans for the first 00 00 03 triple, an emulation-prevention sequence, and returns
			/// its index. When no triple exists it returns 0, the same value as a match at offset
			/// 0.
			/// </summary>
			public static int FindStartRBSP(byte[] buffer)
			{
				int i = 0;
				while (i + 2 < buffer.Length)
				{
					if (buffer[i] == 0 && buffer[i + 1] == 0 && buffer[i + 2] == 3)
						return i;
					i++;
				}
				return 0;
			}

			/// <summary>
			/// Reads the SPS body in syntax order. Any exception from the reads is caught and
			/// reported as false, and fields read up to that point keep their values.
			/// </summary>
			public bool FromBitstream(BitStream bs)
			{
				try
				{
					this.sps_video_parameter_set_id = Convert.ToInt32(bs.ReadValue(4));

					this.sps_max_sub_layers_minus1 = Convert.ToInt32(bs.ReadValue(3));
					this.sps_temporal_id_nesting_flag = bs.ReadBit();

					// profile_tier_level has to run here, between the temporal nesting flag and
					// the SPS id, because how far it advances the stream depends on the sub-layer
					// count.
					this.profile_tier_level(bs, this.sps_max_sub_layers_minus1);

					this.sps_seq_parameter_set_id = UE(bs);
					this.chroma_format_idc = UE(bs);

					// separate_colour_plane_flag is coded only for chroma_format_idc 3.
					if (this.chroma_format_idc == 3)
						this.separate_colour_plane_flag = bs.ReadBit();

					this.pic_width_in_luma_samples = UE(bs);
					this.pic_height_in_luma_samples = UE(bs);

					this.conformance_window_flag = bs.ReadBit();
					if (this.conformance_window_flag)
					{
						this.conf_win_left_offset = UE(bs);
						this.conf_win_right_offset = UE(bs);
						this.conf_win_top_offset = UE(bs);
						this.conf_win_bottom_offset = UE(bs);
					}

					this.bit_depth_luma_minus8 = UE(bs);
					this.bit_depth_chroma_minus8 = UE(bs);
					this.log2_max_pic_order_cnt_lsb_minus4 = UE(bs);

					this.sps_sub_layer_ordering_info_present_flag = bs.ReadBit();
					// Each of the three arrays has one slot per sub-layer. When
					// sps_sub_layer_ordering_info_present_flag is clear only the highest slot is
					// read; for example, with sps_max_sub_layers_minus1 = 2 the loop runs once for
					// i = 2 and slots 0 and 1 stay 0.
					this.sps_max_dec_pic_buffering_minus1 = new int[this.sps_max_sub_layers_minus1 + 1];
					this.sps_max_num_reorder_pics = new int[this.sps_max_sub_layers_minus1 + 1];
					this.sps_max_latency_increase_plus1 = new int[this.sps_max_sub_layers_minus1 + 1];
					for (int i = (this.sps_sub_layer_ordering_info_present_flag ? 0 : this.sps_max_sub_layers_minus1); i <= this.sps_max_sub_layers_minus1; i++)
					{
						this.sps_max_dec_pic_buffering_minus1[i] = UE(bs);
						this.sps_max_num_reorder_pics[i] = UE(bs);
						this.sps_max_latency_increase_plus1[i] = UE(bs);
					}

					this.log2_min_luma_coding_block_size_minus3 = UE(bs);
					this.log2_diff_max_min_luma_coding_block_size = UE(bs);
					this.log2_min_transform_block_size_minus2 = UE(bs);
					this.log2_diff_max_min_transform_block_size = UE(bs);

					this.max_transform_hierarchy_depth_inter = UE(bs);
					this.max_transform_hierarchy_depth_intra = UE(bs);

					this.scaling_list_enabled_flag = bs.ReadBit();
					// scaling_list_data runs only when both flags are set; otherwise its arrays
					// stay null.
					if (this.scaling_list_enabled_flag)
					{
						this.sps_scaling_list_data_present_flag = bs.ReadBit();
						if (this.sps_scaling_list_data_present_flag)
							this.scaling_list_data(bs);
					}

					this.amp_enabled_flag = bs.ReadBit();
					this.sample_adaptive_offset_enabled_flag = bs.ReadBit();

					this.pcm_enabled_flag = bs.ReadBit();
					if (this.pcm_enabled_flag)
					{
						// The two PCM bit depths are fixed 4-bit fields, not exp-Golomb codes.
						this.pcm_sample_bit_depth_luma_minus1 = bs.ReadValue(4);
						this.pcm_sample_bit_depth_chroma_minus1 = bs.ReadValue(4);
						this.log2_min_pcm_luma_coding_block_size_minus3 = UE(bs);
						this.log2_diff_max_min_pcm_luma_coding_block_size = UE(bs);
						this.pcm_loop_filter_disabled_flag = bs.ReadBit();
					}

					// Parsing stops after num_short_term_ref_pic_sets; the reference picture sets
					// and every later field are not read.
					this.num_short_term_ref_pic_sets = UE(bs);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}

			/// <summary>
			/// Reads HEVC scaling list data into arrays indexed [sizeId, matrixId]. For sizeId 3
			/// matrixId steps by 3, so only matrices 0 and 3 are read there.
			/// </summary>
			private void scaling_list_data(BitStream bs)
			{
				int coef = 0;
				int totalCoefs = 0;

				this.scaling_list_pred_mode_flag = new bool[4, 6];
				this.scaling_list_pred_matrix_id_delta = new int[4, 6];
				this.scaling_list_dc_coef_minus8 = new int[4, 6];
				this.ScalingList = new int[4, 6, 64];

				for (int sizeId = 0; sizeId < 4; sizeId++)
					for (int matrixId = 0; matrixId < 6; matrixId += (sizeId == 3 ? 3 : 1))
					{
						this.scaling_list_pred_mode_flag[sizeId, matrixId] = bs.ReadBit();
						// When the prediction flag is clear, only the matrix delta is read and
						// this matrix's coefficient slots stay 0.
						if (!this.scaling_list_pred_mode_flag[sizeId, matrixId])
							this.scaling_list_pred_matrix_id_delta[sizeId, matrixId] = UE(bs);
						else
						{
							coef = 8;
							// totalCoefs is 16 for sizeId 0 and 64 for sizeId 1. For sizeId 2 and
							// 3 the shift gives 256 and 1024, which are capped at 64.
							totalCoefs = Math.Min(64, (1 << (4 + (sizeId << 1))));
							// Sizes 2 and 3 carry a DC coefficient first, stored at row sizeId -
							// 2, and it seeds the running coefficient in place of 8.
							if (sizeId > 1)
							{
								this.scaling_list_dc_coef_minus8[sizeId - 2, matrixId] = SE(bs);
								coef = this.scaling_list_dc_coef_minus8[sizeId - 2, matrixId] + 8;
							}
							for (int i = 0; i < totalCoefs; i++)
							{
								this.scaling_list_delta_coef = SE(bs);
								// Adding 256 before the modulo lets a negative sum wrap: coef 8
								// with delta -10 gives (8 - 10 + 256) % 256 = 254.
								coef = (coef + this.scaling_list_delta_coef + 256) % 256;
								this.ScalingList[sizeId, matrixId, i] = coef;
							}
						}
					}
			}

			/// <summary>
			/// Reads the general profile fields and level byte, then per-sub-layer presence flags,
			/// alignment bits and optional per-sub-layer profile and level fields. The arrays are
			/// sized maxNumSubLayersMinus1 + 1, but only the first maxNumSubLayersMinus1 entries
			/// are ever read.
			/// </summary>
			private void profile_tier_level(BitStream bs, int maxNumSubLayersMinus1)
			{
				this.general_profile_space = bs.ReadValue(2);
				this.general_tier_flag = bs.ReadBit();
				this.general_profile_idc = bs.ReadValue(5);

				int newmax = maxNumSubLayersMinus1 + 1;

				this.general_profile_compatibility_flag = new bool[32];
				for (int j = 0; j < 32; j++)
				{
					this.general_profile_compatibility_flag[j] = bs.ReadBit();
				}

				this.general_progressive_source_flag = bs.ReadBit();
				this.general_interlaced_source_flag = bs.ReadBit();
				this.general_non_packed_constraint_flag = bs.ReadBit();
				this.general_frame_only_constraint_flag = bs.ReadBit();

				this.general_reserved_zero_44bits = bs.ReadByteArray(44);
				this.general_level_idc = Convert.ToByte(bs.ReadValue(8));

				this.sub_layer_profile_present_flag = new bool[newmax];
				this.sub_layer_level_present_flag = new bool[newmax];
				for (int i = 0; i < maxNumSubLayersMinus1; i++)
				{
					this.sub_layer_profile_present_flag[i] = bs.ReadBit();
					this.sub_layer_level_present_flag[i] = bs.ReadBit();
				}

				this.reserved_zero_2bits = new byte[8];
				// Alignment fields exist only when there are sub-layers: one 2-bit value for each
				// index from maxNumSubLayersMinus1 up to 7.
				if (maxNumSubLayersMinus1 > 0)
				{
					for (int j = maxNumSubLayersMinus1; j < 8; j++)
					{
						this.reserved_zero_2bits[j] = Convert.ToByte(bs.ReadValue(2));
					}
				}

				this.sub_layer_profile_space = new byte[newmax];
				this.sub_layer_tier_flag = new bool[newmax];
				this.sub_layer_profile_idc = new byte[newmax];
				this.sub_layer_profile_compatibility_flag = new bool[newmax][];

				this.sub_layer_progressive_source_flag = new bool[newmax];
				this.sub_layer_interlaced_source_flag = new bool[newmax];
				this.sub_layer_non_packed_constraint_flag = new bool[newmax];
				this.sub_layer_frame_only_constraint_flag = new bool[newmax];
				this.sub_layer_level_idc = new byte[newmax];
				for (int i = 0; i < maxNumSubLayersMinus1; i++)
				{
					if (this.sub_layer_profile_present_flag[i])
					{
						this.sub_layer_profile_space[i] = Convert.ToByte(bs.ReadValue(2));
						this.sub_layer_tier_flag[i] = bs.ReadBit();
						this.sub_layer_profile_idc[i] = Convert.ToByte(bs.ReadValue(5));

						// Compatibility arrays are created only for sub-layers whose profile flag
						// is set; the others stay null.
						this.sub_layer_profile_compatibility_flag[i] = new bool[32];
						for (int j = 0; j < 32; j++)
							this.sub_layer_profile_compatibility_flag[i][j] = bs.ReadBit();

						this.sub_layer_progressive_source_flag[i] = bs.ReadBit();
						this.sub_layer_interlaced_source_flag[i] = bs.ReadBit();
						this.sub_layer_non_packed_constraint_flag[i] = bs.ReadBit();
						this.sub_layer_frame_only_constraint_flag[i] = bs.ReadBit();
						// Every present sub-layer overwrites this single array, so only the last
						// one's reserved bits remain.
						this.sub_layer_reserved_zero_44bits = bs.ReadByteArray(44);
					}
					if (this.sub_layer_level_present_flag[i])
						this.sub_layer_level_idc[i] = Convert.ToByte(bs.ReadValue(8));
				}
			}

			private void short_term_ref_pic_set(BitStream bs, int stRpsIdx)
			{
				if (stRpsIdx != 0)
					this.inter_ref_pic_set_prediction_flag = bs.ReadBit();

				if (this.inter_ref_pic_set_prediction_flag)
				{
					if (stRpsIdx == this.num_short_term_ref_pic_sets)
						this.delta_idx_minus1 = UE(bs);

					this.delta_rps_sign = bs.ReadBit();
					this.abs_delta_rps_minus1 = UE(bs);

				}
			}

			public int Width
			{
				get
				{
					// Returns the uncropped luma size; the conformance window offsets are not
					// subtracted.
					return this.pic_width_in_luma_samples;
				}
			}

			public int Height
			{
				get
				{
					return this.pic_height_in_luma_samples;
				}
			}
		}	// HEVC_SPS class

		/// <summary>
		/// Finds a NAL in a sequence of bytes
		/// </summary>
		/// <param name="nal">The desired NAL</param>
		/// <param name="data">data to parse</param>
		/// <param name="nalMask">mask to use in determine the correct nal</param>
		/// <returns></returns>
		public static byte[] FindNal(byte nal, byte[] data, byte nalMask = 0xff)
		{
			// Returns a copy of the first NAL unit whose header byte, masked with nalMask, equals
			// nal. The copy starts just after its 00 00 01 start code and ends before the next
			// start code or at the end of data.
			const int LOOKAHEAD = 512;
			int lookahead = LOOKAHEAD;

			int start = 0;
			int end = 0;
			do
			{
				// Each pass searches a 512-byte lookahead from the current position for the next
				// start code, and returns null if none is found. The loop continues until the
				// masked header matches; for example, mask 0x1F and header byte 0x67 give 0x67 &
				// 0x1F = 0x07.
				if (!BitStream.FindBytes(data, start, lookahead, NAL_INDICATOR, out start))
					return null;
				else
					start += NAL_INDICATOR.Length;

				if (start < 0 || start >= data.Length)
					return null;

			} while (((data[start] & nalMask) != nal) && (start > -1));

			// The window for the end search is clamped to the bytes left after start.
			if (lookahead > (data.Length - start))
				lookahead = data.Length - start;

			// With no further start code the unit runs to the end of data.
			if (!BitStream.FindBytes(data, start, lookahead, NAL_INDICATOR, out end))
				end = data.Length;

			// A unit longer than 1000 bytes is rejected with null.
			if ((end - start) > 1000)
				return null;

			byte[] retBytes = new byte[end - start];
			Array.Copy(data, start, retBytes, 0, retBytes.Length);

			return retBytes;
		}

		/// <summary>
		/// Finds a NAL in a sequence of bytes
		/// </summary>
		/// <param name="nal">The desired NAL</param>
		/// <param name="data">data to parse</param>
		/// <param name="nalMask">mask to use in determine the correct nal</param>
		/// <returns></returns>
		public static int FindNalIndex(byte nal, byte[] data, byte nalMask = 0xff, int range = 512)
		{
			// Runs the same search as FindNal but with a caller-set window size. It returns the
			// offset of the matching header byte instead of a copy, and -1 wherever FindNal would
			// return null, including the 1000-byte limit.
			int start = 0;
			int end = 0;

			do
			{
				if (!BitStream.FindBytes(data, start, range, NAL_INDICATOR, out start))
					return -1;
				else
					start += NAL_INDICATOR.Length;

				if (start < 0 || start >= data.Length)
					return -1;

			} while (((data[start] & nalMask) != nal) && (start > -1));

			if (range > (data.Length - start))
				range = (data.Length - start);

			if (!BitStream.FindBytes(data, start, range, NAL_INDICATOR, out end))
				end = data.Length;

			if ((end - start) > 1000)
				return -1;

			return start;
		}


		/// <summary>
		/// Determines if this buffer starts with the magic number for NAL unit indicators
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public static bool BeginsWithNalIndicator(byte[] buffer)
		{
			int i = 0;
			// Looks for the start code anywhere within the first 6 bytes, so a four-byte 00 00 00
			// 01 code also counts, as do a few leading bytes before 00 00 01.
			if (BitStream.FindBytes(buffer, 0, 6, NAL_INDICATOR, out i))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Decodes an H.264 scaling list as running deltas from 8: each SE delta is added modulo
		/// 256 to the last scale. Once a delta brings nextScale to 0, no further deltas are read
		/// and every remaining entry repeats the last scale.
		/// </summary>
		static private bool scaling_list(BitStream bs, ref int[] scalingList, int sizeOfScalingList, ref bool useDefaultScalingMatrixFlag)
		{
			int lastScale = 8;
			int nextScale = 8;
			int deltaScale = 0;

			for (int j = 0; j < sizeOfScalingList; j++)
			{
				if (nextScale != 0)
				{
					if (!SE(bs, out deltaScale)) return false;
					nextScale = (lastScale + deltaScale + 256) % 256;
					// The flag is true only when the very first delta yields 0, for example delta
					// -8 from 8; the list then holds 8 in every entry.
					useDefaultScalingMatrixFlag = ((j == 0) && (nextScale == 0));
				}
				scalingList[j] = ((nextScale == 0) ? lastScale : nextScale);
				lastScale = scalingList[j];
			}
			return true;
		}
	}
}
